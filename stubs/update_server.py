#!/usr/bin/env python3
"""Stand-in for the update server that the program asks for its newest version.

Serves, over HTTP on 127.0.0.1 and the given port, the text of the given version
file at the path the program asks for, /integration/tree/version.php; the file is
read on each request. Any other path gets 404.

Usage: python3 stubs/update_server.py PORT VERSION_FILE
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

PATH = "/integration/tree/version.php"


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        if self.path != PATH:
            self.send_error(404)
            return
        with open(sys.argv[2], "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
