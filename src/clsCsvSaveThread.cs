using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace mm60PlgSv連合会取り込み
{
    /// <summary>
    /// Saves files grouped by data type into their data tables, with one transaction per file.
    /// </summary>
    class clsCsvSaveThread : clsAbstractThread
    {
        public string Folder = "";

        Dictionary<string, List<clsCsvFileReader>> dataDic;

        public int TotalFileCount;

        DataTable tblSetting;
        
        public Dictionary<string, List<clsCsvFileReader>> SaveDataDic
        {
            set {
                this.dataDic = value;
            }
        }

        clsDataTypeValidatorFactory validatorFactory;

        public override void doRun()
        {

            tblSetting = clsDataAccess.getDataSettingAndErrorCount();
            validatorFactory = clsDataTypeValidatorFactory.getInstance();  
            
            clsProgressEvent evt = new clsProgressEvent();
            evt.TotalCount = 1;

            OnProcessStart(evt);
            doSave();

            if (CancelFlg)
            {
                evt.Message = clsConst.MSG_PROGRESS_CANCEL;
            }
            else
            {
                evt.Message = String.Format("{0}（{1}秒かかりました）",
                                            String.Format(clsConst.MSG_PROGRESS_END, "取り込み処理"),
                                            evt.TotalSeconds());
            }
            OnProcessEnd(evt);
        }

        public void doSave()
        {
            
            // This runs before any row is inserted, because the insert names its columns from the
            // file titles.
            createFKAC167Table();
            
            foreach (string dataType in dataDic.Keys)
            {
                //テーブルに
                saveType2DataBase(dataType, dataDic[dataType]);
                if (CancelFlg)
                {
                    return;
                }
            }
            
        }

        

        void saveType2DataBase(string dataType, List<clsCsvFileReader> readerList)
        {
            for (int i = 0; i < readerList.Count; i++)
            {
                
                // Status above 0 means a state is already recorded, such as loaded or error, so
                // the file is skipped. Readers for missing files carry the Error bit and are never
                // saved.
                if (!existsFile2Table(readerList[i]))
                {
                    saveFile2Table(readerList[i], i);
                    if (CancelFlg)
                    {
                        return;
                    }
                }
                

            }

        }

        bool existsFile2Table(clsCsvFileReader reader)
        {
            return reader.Status > 0;
        }

        
        bool saveFile2Table(clsCsvFileReader reader, int readerIdx)
        {

            // The constructor closed the parser, so it is reopened here and positioned at the
            // first data row.
            reader.readHeader();

            clsProgressEvent evt = new clsProgressEvent();
            evt.TotalCount = reader.Footer.LineSize;
            evt.Count = 0;
            OnProcessStart(evt);

            try
            {

                clsDataBase.getInstance().BeginTran();
                
                // The settings row is written first so that FileKey exists before any row error is
                // logged against it.
                reader.Status = StatusBit.FileLoad;
                saveSetting(reader);

                SqlCommand dataCommand = clsDataBase.getInstance().createCommand(getDataType2Sql(reader));
                Dictionary<string, string> readData = null;

                int processCount = 0;
                while (true)
                {
                    // processCount is the 1-based data-row number. processCount+2 is the line in
                    // the file, counting the header and title lines.
                    processCount++;
                    
                    if (CancelFlg)
                    {
                        clsDataBase.getInstance().Rollback();
                        reader.close();
                        return false;
                    }

                    clsDataTypeValidator dataValidator;
                    try
                    {
                        readData = reader.nextData();
                        if (readData == null)
                        {
                            break;
                        }
                        // More rows than the footer count stops the read. Resetting to 0
                        // guarantees the count check below fails.
                        if (processCount > reader.Footer.LineSize)
                        {
                            processCount = 0;
                            break;
                        }
                        
                        dataValidator = validatorFactory.getDataTypeValidator(reader.Header.DataType);
                        
                        // An invalid row is logged and skipped, and the file is marked state 5,
                        // but reading goes on.
                        if (!dataValidator.hasValidate(reader.Header, readData))
                        {
                            clsFunc.saveLogErrorMessage(reader.FileKey, processCount, dataValidator.ErrorList);
                            //エラー処理
                            reader.Status = 5;
                            saveSetting(reader);
                        } else {
                            //DBにデータいれる  
                            clsDataBase.getInstance().doExecuteQuery(dataCommand, changeData(readData));
                        }
                    }
                    catch (Exception e)
                    {
                        clsFunc.saveLogErrorMessage(reader.FileKey, processCount+2, e.Message);
                        reader.Status = 5;
                        saveSetting(reader);
                        // A row that throws still counts toward the total but does not report
                        // progress.
                        continue;
                    }

                    // Progress is reported on rows 1, 1+N, 1+2N and so on, where N is
                    // PROGRESS_SHOW_COUNT.
                    if (processCount%clsConst.PROGRESS_SHOW_COUNT == 1)
                    {
                        evt.Message = createMessage(reader, processCount);
                        evt.FileKey = "";
                        OnProcessStatus(evt);
                    }
                    
                    evt.Count = processCount;
                }

                // The counter is incremented once more on the read that returns null. So a footer
                // of 120 and 120 rows ends at 121, and 121-1 matches. On a mismatch the file is
                // marked state 5, but the rows already written are still committed.
                if (processCount-1 != reader.Footer.LineSize)
                {
                    clsFunc.saveLogErrorMessage(reader.FileKey, 0, clsConst.ERR_MSG_CSV_DATA_COUNT);
                    reader.Status = 5;
                    saveSetting(reader);
                }

                clsDataBase.getInstance().Commit();
                
                evt.FileKey = reader.FileKey;
                OnProcessStatus(evt);

            }
            catch (Exception e)
            {
                // The rollback also discards this file's settings row. saveSetting then inserts a
                // new state-5 row with a new key in a separate transaction.
                clsDataBase.getInstance().Rollback();
                reader.close();

                // 取り込めなかったファイルはエラー（状態５）とし、理由をログに残す
                clsDataBase.getInstance().BeginTran();
                reader.Status = 5;
                saveSetting(reader);
                clsFunc.saveLogErrorMessage(reader.FileKey, 0, e.Message);
                clsDataBase.getInstance().Commit();
                return false;
            }

            reader.close();

            return true;
        }

        /// <summary>
        /// The parameter names field0, field1 and so on follow the enumeration order of data. That
        /// order has to match the title order used in getDataType2Sql.
        /// </summary>
        Dictionary<string, string> changeData(Dictionary<string, string> data)
        {
            Dictionary<string, string> paramData = new Dictionary<string, string>();
            int cnt = 0;

            foreach (KeyValuePair<string, string> pair in data){
                paramData.Add("field" + cnt, pair.Value);
                cnt++;
            }

            return paramData;
        }

        void saveSetting(clsCsvFileReader reader)
        {
            reader.saveSetting(reader.Status);
        }

        /// <summary>
        /// Titles are bracket-quoted with ']' doubled. Placeholder i lines up with title i.
        /// </summary>
        string getDataType2Sql(clsCsvFileReader reader)
        {
            string[] paramNames = (string[])reader.Header.Titles.Clone();
            for (int i = 0; i < paramNames.Length; i++)
            {
                paramNames[i] = "@field" + i;
            }
            string values = string.Join(",", paramNames);
            
            string sql = @"insert into [{table}] ({fields}) values ({values})";

            sql = sql.Replace("{table}", clsFunc.getDataTypeTable(reader.Header.DataType));
            sql = sql.Replace("{fields}", "[" + string.Join("],[", reader.Header.Titles.Select(t => t.Replace("]", "]]"))) + "]");

            sql = sql.Replace("{values}", values);

            return sql;
        }

        
        /// <summary>
        /// 健診テーブルを作成するメソッド
        /// </summary>
        void createFKAC167Table()
        {
            // The table is created only if it does not exist yet. Its columns are the union of all
            // FKAC167 titles minus FKAC167_FIX_COL.
            List<clsCsvFileReader> readerList = dataDic[clsConst.CSV_TYPE_FKAC167];

            //167が存在しない
            if (readerList.Count() <= 0)
            {
                return;
            }

            //mm60_登録_FKAC167が既に存在する
            if (clsDataAccess.existsTable(clsConst.TABLE_FKAC167))
            {
                return;
            }


            HashSet<string> titleHash = new HashSet<string>();
            foreach (clsCsvFileReader reader in readerList)
            {
                titleHash.UnionWith(reader.Header.Titles);
            }

            foreach(string t in clsConst.FKAC167_FIX_COL){
                titleHash.Remove(t);
            }


            clsDataAccess.doCreateFKAC167Table(titleHash);
        }

        /// <summary>
        /// fileCount is the 1-based position of the file across all data-type groups. "" is
        /// returned when it is not found.
        /// </summary>
        string createMessage(clsCsvFileReader reader, long count)
        {
            int fileCount = 0;

            if (reader == null)
            {
                return String.Format(clsConst.MSG_PROGRESS_READ, fileCount, TotalFileCount, count);
            }

            foreach (string key in dataDic.Keys)
            {
                foreach (var fileReader in dataDic[key])
                {
                    fileCount++;
                    if (fileReader.FullName.Equals(reader.FullName))
                    {
                        return String.Format(clsConst.MSG_PROGRESS_READ, fileCount, TotalFileCount, count);
                    }
                }
            }

            return "";
            
        }
    }
}
