# Stand-in for the cloud identity service (v2.0 tokens) and the Atom Hopper usage feeds.
# Usage: python3 stubs/cloud.py PORT ADMIN_USERNAME ADMIN_PASSWORD
import json
import secrets
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.etree import ElementTree

port, admin = int(sys.argv[1]), (sys.argv[2], sys.argv[3])
tokens = set()
feeds = {}


class Handler(BaseHTTPRequestHandler):
    def answer(self, code, body=b"", content_type="application/atom+xml"):
        self.send_response(code)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if self.path == "/v2.0/tokens":
            credentials = json.loads(body).get("auth", {}).get("passwordCredentials", {})
            if (credentials.get("username"), credentials.get("password")) != admin:
                return self.answer(401)
            token = secrets.token_hex(16)
            tokens.add(token)
            return self.answer(200, json.dumps({"access": {"token": {"id": token}}}).encode(), "application/json")
        if self.headers.get("X-Auth-Token") not in tokens:
            return self.answer(401)
        try:
            ElementTree.fromstring(body)
        except ElementTree.ParseError:
            return self.answer(400)
        feeds.setdefault(self.path, []).append(body)
        self.answer(201, body)

    def do_GET(self):
        entries = b"".join(feeds.get(self.path, []))
        self.answer(200, b'<feed xmlns="http://www.w3.org/2005/Atom">' + entries + b"</feed>")


server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
print("listening", flush=True)
server.serve_forever()
