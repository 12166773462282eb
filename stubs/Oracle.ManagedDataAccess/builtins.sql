-- Stands in for the Oracle built-ins that the project's Oracle SQL uses, created on the PostgreSQL database that
-- stands in for the Oracle server (stubs/Oracle.ManagedDataAccess hands ODP.NET calls on to it) and on webmes:
-- DUAL, NVL, WMSYS.WM_CONCAT and ALL_TAB_COLUMNS (TABLE_NAME, COLUMN_NAME, COLUMN_ID). Idempotent: run it on
-- every start (psql -v ON_ERROR_STOP=1 -f builtins.sql).
SET client_min_messages = warning;

-- DUAL: one row, one column DUMMY = 'X'
CREATE OR REPLACE VIEW dual AS SELECT 'X'::varchar(1) AS dummy;

-- NVL(a, b): b when a is null, in the common type of both (NVL(num_col, 0), NVL(text, ''))
CREATE OR REPLACE FUNCTION nvl(anycompatible, anycompatible) RETURNS anycompatible
    LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, $2)';

-- WMSYS.WM_CONCAT(x): the non-null values of a group joined with ',' (null for none)
CREATE SCHEMA IF NOT EXISTS wmsys;
CREATE OR REPLACE FUNCTION wmsys.wm_concat_step(text, anyelement) RETURNS text
    LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN $2 IS NULL THEN $1 WHEN $1 IS NULL THEN $2::text ELSE $1 || '','' || $2::text END';
CREATE OR REPLACE AGGREGATE wmsys.wm_concat(anyelement) (SFUNC = wmsys.wm_concat_step, STYPE = text);

-- ALL_TAB_COLUMNS: the columns of the tables and views the user can see, COLUMN_ID numbered from 1 in table order.
-- Names are those PostgreSQL keeps (lower case for unquoted names), the exact names a quoted identifier needs
-- (Import.DataTableToDataBase quotes TABLE_NAME in its insert).
CREATE OR REPLACE VIEW all_tab_columns AS
SELECT n.nspname::varchar AS owner,
       c.relname::varchar AS table_name,
       a.attname::varchar AS column_name,
       row_number() OVER (PARTITION BY c.oid ORDER BY a.attnum)::integer AS column_id
  FROM pg_class c
  JOIN pg_namespace n ON n.oid = c.relnamespace
  JOIN pg_attribute a ON a.attrelid = c.oid AND a.attnum > 0 AND NOT a.attisdropped
 WHERE c.relkind IN ('r', 'v', 'm', 'p', 'f')
   AND n.nspname NOT IN ('pg_catalog', 'information_schema')
   AND n.nspname NOT LIKE 'pg_toast%'
   AND has_table_privilege(c.oid, 'SELECT');
