#!/usr/bin/env python3
"""Stand-in for the game's app-control server, which is not rebuilt: it answers every GET with the
JSON of appctrl.json beside it, read anew each time. It listens on 127.0.0.1 (port from the first
argument, 8080 by default); the game reaches it as its http_proxy, so no address in the game changes."""
import http.server
import os
import sys

DATA = os.path.join(os.path.dirname(os.path.abspath(__file__)), "appctrl.json")


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        with open(DATA, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
http.server.HTTPServer(("127.0.0.1", port), Handler).serve_forever()
