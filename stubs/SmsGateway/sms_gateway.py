#!/usr/bin/env python3
"""Stands in for the SMS gateway that a DX_CONFIG row names in Url (there is none on these machines).
DXLog.sendOnce sends each text to it as a GET (JkType reqget) or a form POST with the fields the row's
Params template fills; this gateway takes `mobile` and `content`, keeps every message with all its fields
and answers "0 <message number>" (a request without both fields gets "-1 ...", status 400).
GET /messages?mobile=N answers the messages sent to N as JSON, so a run can read the code that was sent.
Usage: python3 sms_gateway.py PORT   (listens on 127.0.0.1:PORT)
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

sent = []


class Gateway(BaseHTTPRequestHandler):
    def answer(self, status, text):
        body = text.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def take(self, query):
        fields = {k: v[-1] for k, v in parse_qs(query).items()}
        if urlsplit(self.path).path == "/messages":
            return self.answer(200, json.dumps([m for m in sent if m["mobile"] == fields.get("mobile")], ensure_ascii=False))
        if not fields.get("mobile") or not fields.get("content"):
            return self.answer(400, "-1 mobile and content are required")
        sent.append(fields)
        self.answer(200, "0 %d" % len(sent))

    def do_GET(self):
        self.take(urlsplit(self.path).query)

    def do_POST(self):
        self.take(self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8"))

    def log_message(self, *args):
        pass


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Gateway).serve_forever()
