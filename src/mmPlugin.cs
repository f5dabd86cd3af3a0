/*
 * Plugin entry point for the host. doShow stores the group and fiscal year passed in, opens
 * FormMain owned by the host form, and the form reads them back through this object. doExec and
 * doInit do nothing.
 */
using System;
using Norrevo.Multimarker.Utils;
using Norrevo.Multimarker.Utils.mm50filter;
using mm50simple;
using Norrevo.Multimarker.Utils.Logging;


namespace mm60PlgSv連合会取り込み
{
public class mmPlugin : mmPluginBase
{

    internal mm団体 xActive団体;

    internal DateTime x健診年度 = new DateTime();

    internal int xStatus;
    public int Status
    {
        get { return xStatus; }
    }

    public string Version
    {
        get { return mm50DllUtils.myAppVersion(); }
    }
    public override void doExec(mmPluginParameter pa, int nType)
    {
        // このプラグインは、画面を出して処理を行うプラグインなので、doExecは使いません。
    }

    public override void doInit()
    {
    }

    public override void doShow(mmPluginParameter pa)
    {
        var parent = (System.Windows.Forms.Form)pa.親フォーム;

        this.xActive団体 = pa.団体;

        this.x健診年度 = pa.健診年度;

        FormMain frm = new FormMain();
        // Must be assigned before Show, because the form's Load handler reads it.
        frm.mmActivePlugin = this;
        frm.Show(parent);

        // Show is non-modal and returns without waiting for the form to close, so this takes the
        // form's status right after it opens.
        this.xStatus    = frm.mmStatus;
    }

    public string タイトル
    {
        get { return mm50DllUtils.myAppTitle(); }
    }

    public string 説明
    {
        get { return mm50DllUtils.myAppDescription(); }
    }

    public bool Enabled
    {
        get { return true; }
    }
}
}
