-- VelroTec のデータベース(MySQL 5.7 / MariaDB)。何度流してもデータは消えない。

CREATE TABLE IF NOT EXISTS server_master (
  server_id INT NOT NULL PRIMARY KEY,
  ip_address VARCHAR(64) NULL,
  user_id VARCHAR(64) NULL,
  user_password VARCHAR(64) NULL,
  control_panel_url VARCHAR(255) NULL,
  server_state CHAR(1) NOT NULL DEFAULT '0',  -- 0:停止中 1:稼働中 2:利用中止
  server_note VARCHAR(255) NULL,
  regist_date DATETIME NULL,
  update_date DATETIME NULL,                  -- 作業サーバが書き込む生存時刻
  version VARCHAR(32) NULL,
  memory BIGINT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS shop_master (
  shop_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  belmenia_id VARCHAR(64) NOT NULL,
  server_id INT NOT NULL DEFAULT 0,           -- 0:未割当
  update_date DATETIME NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS customer_master (
  belmenia_id VARCHAR(64) NOT NULL PRIMARY KEY,
  belmenia_password VARCHAR(64) NULL,
  shop_num INT NOT NULL DEFAULT 0,
  change_shop_num INT NOT NULL DEFAULT 0,
  order_date DATETIME NULL,                   -- NULL:変更予約なし
  update_date DATETIME NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS kakumei_alert_master (
  sub_content_id VARCHAR(32) NOT NULL,
  error_code VARCHAR(32) NOT NULL,
  threshold_normal INT NULL,                  -- NULL:通知しない
  threshold_high INT NULL,
  PRIMARY KEY (sub_content_id, error_code)
) DEFAULT CHARSET=utf8mb4;

-- 処理結果1件ごとの記録(error_rate_view の元)
CREATE TABLE IF NOT EXISTS error_log (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sub_content_id VARCHAR(32) NOT NULL,
  sub_content_name VARCHAR(64) NOT NULL,
  error_code VARCHAR(32) NOT NULL,
  error_text VARCHAR(255) NOT NULL
) DEFAULT CHARSET=utf8mb4;

-- サブコンテンツ・エラーコードごとの件数と、そのサブコンテンツ全体に対する割合(%)
CREATE OR REPLACE VIEW error_rate_view AS
SELECT e.sub_content_id, MAX(e.sub_content_name) AS sub_content_name, e.error_code, MAX(e.error_text) AS error_text,
  COUNT(*) AS error_count,
  ROUND(COUNT(*) * 100 / (SELECT COUNT(*) FROM error_log t WHERE t.sub_content_id = e.sub_content_id), 1) AS rate
FROM error_log e
GROUP BY e.sub_content_id, e.error_code;
