// Stand-in for Microsoft SQL Server for the Multimarker plug-in, handing the work to PostgreSQL.
// This file: the helper schema mm_sys that gives PostgreSQL what T-SQL takes for granted
// (sysobjects, INFORMATION_SCHEMA.COLUMNS with SQL Server type names, string '+', implicit
// text/number comparisons, getdate/len/year/dateadd, int-typed sum). Created idempotently at start.
namespace SqlServerStandIn
{
    /// <summary>
    /// The views are narrower than SQL Server's catalog: sysobjects lists only tables, views and
    /// functions of schema public, gives the current time as crdate, and types every function FN.
    /// SQL Server also lists constraints, triggers and system objects, and gives real creation
    /// dates and types such as P, IF or TF. In information_schema_columns, column_default is always
    /// null, where SQL Server gives the default's text.
    /// </summary>
    static class Setup
    {
        /// <summary>
        /// Unlike SQL Server, an unknown datepart in tsql_dateadd or tsql_datepart falls back to
        /// days instead of raising an error, and tsql_datepart has no millisecond branch. Weekday
        /// counts Sunday as 1 whatever SET DATEFIRST says, and week is PostgreSQL's ISO week, not
        /// SQL Server's count from 1 January. tsql_datename gives the datepart number as text,
        /// where DATENAME gives month and weekday names. isnumeric rejects currency symbols that
        /// ISNUMERIC accepts, and convert styles not listed fall back to a plain text cast.
        /// </summary>
        public const string Sql = @"
create schema if not exists mm_sys;
create extension if not exists citext with schema mm_sys;

-- how each column was declared in T-SQL (PostgreSQL has no nvarchar and folds names)
create table if not exists mm_sys.colmeta(
    tbl text not null, col text not null, orig_col text not null, sqltype text, maxlen int, ord int,
    primary key (tbl, col));

create or replace function mm_sys.getdate() returns timestamp language sql stable as $$ select statement_timestamp()::timestamp(3) $$;
create or replace function mm_sys.len(anyelement) returns int language sql immutable as $$ select length(rtrim($1::text)) $$;
create or replace function mm_sys.year(timestamp) returns int language sql immutable as $$ select extract(year from $1)::int $$;
create or replace function mm_sys.year(text) returns int language sql immutable as $$ select extract(year from $1::timestamp)::int $$;
create or replace function mm_sys.month(timestamp) returns int language sql immutable as $$ select extract(month from $1)::int $$;
create or replace function mm_sys.month(text) returns int language sql immutable as $$ select extract(month from $1::timestamp)::int $$;
create or replace function mm_sys.day(timestamp) returns int language sql immutable as $$ select extract(day from $1)::int $$;
create or replace function mm_sys.day(text) returns int language sql immutable as $$ select extract(day from $1::timestamp)::int $$;
create or replace function mm_sys.isnumeric(anyelement) returns int language sql immutable as $$ select case when $1::text ~ '^\s*[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?\s*$' then 1 else 0 end $$;

create or replace function mm_sys.tsql_dateadd(text, numeric, timestamp) returns timestamp language sql immutable as $$
  select case lower($1)
    when 'year' then $3 + make_interval(years => $2::int) when 'yy' then $3 + make_interval(years => $2::int) when 'yyyy' then $3 + make_interval(years => $2::int)
    when 'quarter' then $3 + make_interval(months => 3 * $2::int) when 'qq' then $3 + make_interval(months => 3 * $2::int) when 'q' then $3 + make_interval(months => 3 * $2::int)
    when 'month' then $3 + make_interval(months => $2::int) when 'mm' then $3 + make_interval(months => $2::int) when 'm' then $3 + make_interval(months => $2::int)
    when 'week' then $3 + make_interval(weeks => $2::int) when 'wk' then $3 + make_interval(weeks => $2::int) when 'ww' then $3 + make_interval(weeks => $2::int)
    when 'hour' then $3 + make_interval(hours => $2::int) when 'hh' then $3 + make_interval(hours => $2::int)
    when 'minute' then $3 + make_interval(mins => $2::int) when 'mi' then $3 + make_interval(mins => $2::int) when 'n' then $3 + make_interval(mins => $2::int)
    when 'second' then $3 + make_interval(secs => $2) when 'ss' then $3 + make_interval(secs => $2) when 's' then $3 + make_interval(secs => $2)
    when 'millisecond' then $3 + make_interval(secs => $2 / 1000.0) when 'ms' then $3 + make_interval(secs => $2 / 1000.0)
    else $3 + make_interval(days => $2::int) end $$;
create or replace function mm_sys.tsql_dateadd(text, numeric, text) returns timestamp language sql immutable as $$ select mm_sys.tsql_dateadd($1, $2, $3::timestamp) $$;
create or replace function mm_sys.tsql_datepart(text, timestamp) returns int language sql immutable as $$
  select case lower($1)
    when 'year' then extract(year from $2) when 'yy' then extract(year from $2) when 'yyyy' then extract(year from $2)
    when 'quarter' then extract(quarter from $2) when 'qq' then extract(quarter from $2) when 'q' then extract(quarter from $2)
    when 'month' then extract(month from $2) when 'mm' then extract(month from $2) when 'm' then extract(month from $2)
    when 'dayofyear' then extract(doy from $2) when 'dy' then extract(doy from $2) when 'y' then extract(doy from $2)
    when 'weekday' then extract(dow from $2) + 1 when 'dw' then extract(dow from $2) + 1
    when 'week' then extract(week from $2) when 'wk' then extract(week from $2) when 'ww' then extract(week from $2)
    when 'hour' then extract(hour from $2) when 'hh' then extract(hour from $2)
    when 'minute' then extract(minute from $2) when 'mi' then extract(minute from $2) when 'n' then extract(minute from $2)
    when 'second' then floor(extract(second from $2)) when 'ss' then floor(extract(second from $2)) when 's' then floor(extract(second from $2))
    else extract(day from $2) end::int $$;
create or replace function mm_sys.tsql_datepart(text, text) returns int language sql immutable as $$ select mm_sys.tsql_datepart($1, $2::timestamp) $$;
create or replace function mm_sys.tsql_datediff(text, timestamp, timestamp) returns int language sql immutable as $$
  select case
    when lower($1) in ('year','yy','yyyy') then extract(year from $3) - extract(year from $2)
    when lower($1) in ('quarter','qq','q') then (extract(year from $3) - extract(year from $2)) * 4 + extract(quarter from $3) - extract(quarter from $2)
    when lower($1) in ('month','mm','m') then (extract(year from $3) - extract(year from $2)) * 12 + extract(month from $3) - extract(month from $2)
    when lower($1) in ('week','wk','ww') then (($3::date - extract(dow from $3)::int) - ($2::date - extract(dow from $2)::int)) / 7
    when lower($1) in ('hour','hh') then floor(extract(epoch from date_trunc('hour', $3) - date_trunc('hour', $2)) / 3600)
    when lower($1) in ('minute','mi','n') then floor(extract(epoch from date_trunc('minute', $3) - date_trunc('minute', $2)) / 60)
    when lower($1) in ('second','ss','s') then floor(extract(epoch from date_trunc('second', $3) - date_trunc('second', $2)))
    else $3::date - $2::date end::int $$;
create or replace function mm_sys.tsql_datediff(text, text, text) returns int language sql immutable as $$ select mm_sys.tsql_datediff($1, $2::timestamp, $3::timestamp) $$;
create or replace function mm_sys.tsql_datename(text, timestamp) returns text language sql immutable as $$ select mm_sys.tsql_datepart($1, $2)::text $$;
create or replace function mm_sys.tsql_convert_style(text, anyelement, int) returns text language sql immutable as $$
  select case
    when pg_typeof($2)::text like 'timestamp%' or pg_typeof($2)::text = 'date' then
      case $3 when 111 then to_char($2::timestamp, 'YYYY/MM/DD') when 112 then to_char($2::timestamp, 'YYYYMMDD')
              when 120 then to_char($2::timestamp, 'YYYY-MM-DD HH24:MI:SS') when 121 then to_char($2::timestamp, 'YYYY-MM-DD HH24:MI:SS.MS')
              when 23 then to_char($2::timestamp, 'YYYY-MM-DD') when 102 then to_char($2::timestamp, 'YYYY.MM.DD')
              when 101 then to_char($2::timestamp, 'MM/DD/YYYY') when 103 then to_char($2::timestamp, 'DD/MM/YYYY')
              when 108 then to_char($2::timestamp, 'HH24:MI:SS') else $2::text end
    when $1 like 'timestamp%' and $3 = 112 then to_char(to_date($2::text, 'YYYYMMDD'), 'YYYY-MM-DD')
    else $2::text end $$;

-- T-SQL converts text to a number when it meets one; '' counts as 0
create or replace function mm_sys.tsql_num(text) returns numeric language sql immutable strict as $$
  select case when btrim($1) = '' then 0 else btrim($1)::numeric end $$;

-- sum() keeps int for int as in T-SQL
create or replace aggregate mm_sys.tsql_sum(int4) (sfunc = int4pl, stype = int4);
create or replace aggregate mm_sys.tsql_sum(int8) (sfunc = int8pl, stype = int8);
create or replace aggregate mm_sys.tsql_sum(numeric) (sfunc = numeric_add, stype = numeric);
create or replace aggregate mm_sys.tsql_sum(float8) (sfunc = float8pl, stype = float8);
create or replace aggregate mm_sys.tsql_sum(float4) (sfunc = float4pl, stype = float4);
create or replace aggregate mm_sys.tsql_sum(interval) (sfunc = interval_pl, stype = interval);

do $$
declare
  l text; r text; op text; fn text;
  ops text[] := array['=','<>','<','>','<=','>='];
  names text[] := array['eq','ne','lt','gt','le','ge'];
  i int;
begin
  -- '+' joins strings
  if not exists (select 1 from pg_operator o join pg_namespace n on n.oid = o.oprnamespace
                 where n.nspname = 'mm_sys' and o.oprname = '+' and o.oprleft = 'text'::regtype and o.oprright = 'text'::regtype) then
    execute 'create operator mm_sys.+ (leftarg = text, rightarg = text, function = pg_catalog.textcat)';
  end if;
  foreach l in array array['text'] loop
    foreach r in array array['int2','int4','int8','numeric','float8'] loop
      for i in 1 .. 6 loop
        op := ops[i];
        fn := 'tsql_' || names[i] || '_' || l || '_' || r;
        execute format('create or replace function mm_sys.%I(%s, %s) returns boolean language sql immutable as $f$ select mm_sys.tsql_num($1) %s $2 $f$', fn, l, r, op);
        if not exists (select 1 from pg_operator o join pg_namespace n on n.oid = o.oprnamespace
                       where n.nspname = 'mm_sys' and o.oprname = op and o.oprleft = l::regtype and o.oprright = r::regtype) then
          execute format('create operator mm_sys.%s (leftarg = %s, rightarg = %s, function = mm_sys.%I)', op, l, r, fn);
        end if;
        fn := 'tsql_' || names[i] || '_' || r || '_' || l;
        execute format('create or replace function mm_sys.%I(%s, %s) returns boolean language sql immutable as $f$ select $1 %s mm_sys.tsql_num($2) $f$', fn, r, l, op);
        if not exists (select 1 from pg_operator o join pg_namespace n on n.oid = o.oprnamespace
                       where n.nspname = 'mm_sys' and o.oprname = op and o.oprleft = r::regtype and o.oprright = l::regtype) then
          execute format('create operator mm_sys.%s (leftarg = %s, rightarg = %s, function = mm_sys.%I)', op, r, l, fn);
        end if;
      end loop;
    end loop;
  end loop;
end $$;

create or replace view mm_sys.sysobjects as
  select c.relname::mm_sys.citext as name, c.oid::int as id,
         (case c.relkind when 'v' then 'V' when 'm' then 'V' else 'U' end)::char(2) as xtype,
         (case c.relkind when 'v' then 'V' when 'm' then 'V' else 'U' end)::char(2) as type,
         1 as uid, 0 as parent_obj, now()::timestamp as crdate
    from pg_class c join pg_namespace n on n.oid = c.relnamespace
   where n.nspname = 'public' and c.relkind in ('r','v','m','p','f')
  union all
  select p.proname::mm_sys.citext, p.oid::int, 'FN'::char(2), 'FN'::char(2), 1, 0, now()::timestamp
    from pg_proc p join pg_namespace n on n.oid = p.pronamespace
   where n.nspname = 'public';

create or replace view mm_sys.information_schema_columns as
  select 'multimarker'::varchar(128) as table_catalog, 'dbo'::varchar(128) as table_schema,
         c.relname::mm_sys.citext as table_name,
         coalesce(m.orig_col, (select m2.orig_col from mm_sys.colmeta m2 where m2.col = a.attname limit 1), a.attname::text)::mm_sys.citext as column_name,
         (row_number() over (partition by c.oid order by a.attnum))::int as ordinal_position,
         null::varchar(4000) as column_default,
         (case when a.attnotnull then 'NO' else 'YES' end)::varchar(3) as is_nullable,
         (case when m.sqltype is not null then m.sqltype
               else case t.typname when 'int4' then 'int' when 'int8' then 'bigint' when 'int2' then 'smallint'
                      when 'numeric' then 'numeric' when 'varchar' then 'nvarchar' when 'text' then 'nvarchar' when 'citext' then 'nvarchar'
                      when 'bpchar' then 'nchar' when 'timestamp' then 'datetime' when 'timestamptz' then 'datetimeoffset'
                      when 'date' then 'date' when 'time' then 'time' when 'bool' then 'bit' when 'float8' then 'float' when 'float4' then 'real'
                      when 'bytea' then 'varbinary' when 'uuid' then 'uniqueidentifier' else t.typname::text end end)::varchar(128) as data_type,
         (case when t.typname in ('varchar','bpchar') then case when a.atttypmod > 4 then a.atttypmod - 4 else -1 end
               when t.typname in ('text','citext','bytea') then -1 end)::int as character_maximum_length,
         (case when t.typname in ('varchar','bpchar') then case when a.atttypmod > 4 then (a.atttypmod - 4) * (case when coalesce(m.sqltype, 'nvarchar') like 'n%' then 2 else 1 end) else -1 end
               when t.typname in ('text','citext','bytea') then -1 end)::int as character_octet_length,
         (case t.typname when 'int4' then 10 when 'int8' then 19 when 'int2' then 5 when 'float8' then 53 when 'float4' then 24
               when 'numeric' then case when a.atttypmod > 4 then ((a.atttypmod - 4) >> 16) & 65535 else 38 end end)::int as numeric_precision,
         (case when t.typname in ('int4','int8','int2','numeric') then 10 when t.typname in ('float8','float4') then 2 end)::int as numeric_precision_radix,
         (case when t.typname in ('int4','int8','int2') then 0
               when t.typname = 'numeric' then case when a.atttypmod > 4 then (a.atttypmod - 4) & 65535 else 0 end end)::int as numeric_scale,
         (case when t.typname in ('timestamp','timestamptz') then 3 when t.typname = 'date' then 0 end)::int as datetime_precision,
         null::varchar(128) as character_set_catalog, null::varchar(128) as character_set_schema,
         (case when t.typname in ('varchar','bpchar','text','citext') then case when coalesce(m.sqltype, 'nvarchar') like 'n%' then 'UNICODE' else 'cp932' end end)::varchar(128) as character_set_name,
         null::varchar(128) as collation_catalog, null::varchar(128) as collation_schema,
         (case when t.typname in ('varchar','bpchar','text','citext') then 'Japanese_CI_AS' end)::varchar(128) as collation_name,
         null::varchar(128) as domain_catalog, null::varchar(128) as domain_schema, null::varchar(128) as domain_name
    from pg_class c
    join pg_namespace n on n.oid = c.relnamespace and n.nspname = 'public'
    join pg_attribute a on a.attrelid = c.oid and a.attnum > 0 and not a.attisdropped
    join pg_type t on t.oid = a.atttypid
    left join mm_sys.colmeta m on m.tbl = c.relname and m.col = a.attname
   where c.relkind in ('r','v','m','p','f');

create or replace view mm_sys.information_schema_tables as
  select 'multimarker'::varchar(128) as table_catalog, 'dbo'::varchar(128) as table_schema, c.relname::mm_sys.citext as table_name,
         (case c.relkind when 'v' then 'VIEW' else 'BASE TABLE' end)::varchar(10) as table_type
    from pg_class c join pg_namespace n on n.oid = c.relnamespace and n.nspname = 'public'
   where c.relkind in ('r','v','m','p','f');
";
    }
}
