-- Externalized SQL (QueryHelperImpl in src/openkernel/impl/db): a row here replaces the built-in text of an OpenQueryHelper
-- query flagged "T", for its package and database type; long texts continue on PAGENUM 1, 2, ...
CREATE TABLE PTEXTDBQUERIES (
  QUERYNAME   VARCHAR(255)  NOT NULL,
  QUERYSTRING VARCHAR(1333) NOT NULL,
  PAGENUM     INTEGER       NOT NULL,
  PACKAGENAME VARCHAR(255)  NOT NULL,
  DBTYPE      VARCHAR(10)   NOT NULL,
  PRIMARY KEY (PACKAGENAME, DBTYPE, QUERYNAME, PAGENUM)
);
