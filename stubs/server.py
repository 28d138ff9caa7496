#!/usr/bin/env python3
"""Stand-in for the maker's servers that Setup.exe talks to (they can't be had here).

GET /config    the configuration from config.json beside this file, its {base} made this server's URL
GET /distr     a zip of FOLDER, made at request time, named distr.zip by Content-Disposition
PUT /report    the install report: the JSON received is printed

Usage: python3 stubs/server.py FOLDER [PORT]   (port 8080 by default, as in src/Core/Settings.json)
"""
import io
import json
import os
import sys
import zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))


class Handler(BaseHTTPRequestHandler):
    def reply(self, status, body=b"", headers=()):
        self.send_response(status)
        for name, value in headers:
            self.send_header(name, value)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        path = urlsplit(self.path).path
        if path == "/config":
            with open(os.path.join(HERE, "config.json"), encoding="utf-8") as f:
                text = f.read().replace("{base}", "http://" + self.headers["Host"])
            self.reply(200, text.encode("utf-8"), [("Content-Type", "application/json")])
        elif path == "/distr":
            buffer = io.BytesIO()
            with zipfile.ZipFile(buffer, "w", zipfile.ZIP_DEFLATED) as archive:
                for root, _, files in os.walk(self.server.folder):
                    for name in files:
                        full = os.path.join(root, name)
                        archive.write(full, os.path.relpath(full, self.server.folder).replace(os.sep, "/"))
            self.reply(200, buffer.getvalue(), [("Content-Type", "application/zip"),
                                                ("Content-Disposition", 'attachment; filename="distr.zip"')])
        else:
            self.reply(404)

    def do_PUT(self):
        if urlsplit(self.path).path != "/report":
            return self.reply(404)
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        print("report:", json.dumps(json.loads(body), ensure_ascii=False), flush=True)
        self.reply(200)


if __name__ == "__main__":
    if len(sys.argv) < 2 or not os.path.isdir(sys.argv[1]):
        sys.exit("usage: server.py FOLDER [PORT]")
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[2]) if len(sys.argv) > 2 else 8080), Handler)
    server.folder = sys.argv[1]
    print("serving", server.folder, "on http://127.0.0.1:%d" % server.server_port, flush=True)
    server.serve_forever()
