<?php
// Stand-in for a Slack incoming webhook (SlackUtil): records the text of each message it receives,
// one JSON string a line, in the file VELROTEC_SLACK_LOG names.

$message = json_decode(file_get_contents('php://input'), true);

if (!is_string($message['text'] ?? null)) {
    http_response_code(400);
    echo 'invalid_payload';
    exit;
}

file_put_contents(getenv('VELROTEC_SLACK_LOG'), json_encode($message['text'], JSON_UNESCAPED_UNICODE) . "\n", FILE_APPEND | LOCK_EX);
echo 'ok';
