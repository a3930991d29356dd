"""Stand-in for the question-bank API server, which cannot be had here.

It listens on 127.0.0.1 and answers GET /qq_group with {"qq_group_link": LINK};
LINK is the one given on the command line, empty when none is given.
Any other path gets 404.

    python3 stubs/api_server.py [--port 5080] [--link URL]
"""
import argparse
import json
from http.server import BaseHTTPRequestHandler, HTTPServer

parser = argparse.ArgumentParser()
parser.add_argument("--port", type=int, default=5080)
parser.add_argument("--link", default="")
args = parser.parse_args()


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        if self.path != "/qq_group":
            self.send_error(404)
            return
        body = json.dumps({"qq_group_link": args.link}).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", args.port), Handler).serve_forever()
