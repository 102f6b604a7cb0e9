<?php
// Stand-in for the maker's PHP web backend that PhpAccess calls: find, insert, update and delete
// on server_master, shop_master and customer_master, with prepared statements. JSON in and out;
// a failure answers 500 with its message. Credentials and database come from the environment.

if (($_SERVER['PHP_AUTH_USER'] ?? '') !== getenv('VELROTEC_PHP_USER') || ($_SERVER['PHP_AUTH_PW'] ?? '') !== getenv('VELROTEC_PHP_PASSWORD')) {
    header('WWW-Authenticate: Basic realm="VelroTec"');
    http_response_code(401);
    exit;
}

// table => [key, other columns]
$tables = [
    'server_master' => ['server_id', ['ip_address', 'user_id', 'user_password', 'control_panel_url', 'server_state', 'server_note', 'regist_date', 'update_date', 'version', 'memory']],
    'shop_master' => ['shop_id', ['belmenia_id', 'server_id', 'update_date']],
    'customer_master' => ['belmenia_id', ['belmenia_password', 'shop_num', 'change_shop_num', 'order_date', 'update_date']],
];

try {
    $request = json_decode(file_get_contents('php://input'), true);
    $table = $request['table'];
    [$key, $columns] = $tables[$table] ?? throw new Exception("unknown table $table");
    $row = $request['row'] ?? [];
    $pdo = new PDO(getenv('VELROTEC_DSN'), getenv('VELROTEC_DB_USER'), getenv('VELROTEC_DB_PASSWORD'), [PDO::ATTR_ERRMODE => PDO::ERRMODE_EXCEPTION]);

    switch ($request['action']) {
        case 'find':
            $result = $pdo->query("SELECT * FROM $table ORDER BY $key")->fetchAll(PDO::FETCH_ASSOC);
            break;
        case 'insert':
            $names = array_values(array_intersect(array_merge([$key], $columns), array_keys($row)));
            $statement = $pdo->prepare("INSERT INTO $table (" . implode(', ', $names) . ') VALUES (' . implode(', ', array_fill(0, count($names), '?')) . ')');
            $statement->execute(array_map(fn($name) => $row[$name], $names));
            $result = $statement->rowCount();
            break;
        case 'update':
            $names = array_values(array_intersect($columns, $request['columns']));
            $statement = $pdo->prepare("UPDATE $table SET " . implode(', ', array_map(fn($name) => "$name = ?", $names)) . " WHERE $key = ?");
            $statement->execute(array_merge(array_map(fn($name) => $row[$name], $names), [$row[$key]]));
            $result = $statement->rowCount();
            break;
        case 'delete':
            $statement = $pdo->prepare("DELETE FROM $table WHERE $key = ?");
            $statement->execute([$row[$key]]);
            $result = $statement->rowCount();
            break;
        default:
            throw new Exception('unknown action ' . $request['action']);
    }

    header('Content-Type: application/json');
    echo json_encode($result);
} catch (Throwable $e) {
    http_response_code(500);
    echo $e->getMessage();
}
