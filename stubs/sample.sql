-- Stand-in for the worker servers and the shop/customer data they serve: a few rows for a first
-- start, added only where their keys are free. The workers themselves are not rebuilt.
INSERT IGNORE INTO server_master (server_id, ip_address, user_id, user_password, control_panel_url, server_state, server_note, regist_date, update_date, version, memory) VALUES
  (1, '127.0.0.1', 'worker1', 'pass1', 'http://127.0.0.1:8180/', '1', '', NOW(), NOW(), '1.0.0.0', 2147483648),
  (2, '127.0.0.1', 'worker2', 'pass2', '', '0', '', NOW(), NOW(), '1.0.0.0', 1073741824),
  (3, '127.0.0.1', 'worker3', 'pass3', '', '2', '更新停止を検知', NOW(), NOW(), '1.0.0.0', 0);
INSERT IGNORE INTO customer_master (belmenia_id, belmenia_password, shop_num, change_shop_num, order_date, update_date) VALUES
  ('shop-a', 'pw-a', 1, 0, NULL, NOW()),
  ('shop-b', 'pw-b', 1, 2, NOW() + INTERVAL 1 DAY, NOW());
INSERT IGNORE INTO shop_master (shop_id, belmenia_id, server_id, update_date) VALUES
  (1, 'shop-a', 1, NOW()),
  (2, 'shop-b', 0, NOW()),
  (3, 'shop-c', 0, NOW());
