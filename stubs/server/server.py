#!/usr/bin/env python3
"""Stand-in for the docset mirrors (*.kapeli.com) and the update server (downloads.example).

A small HTTP server on 127.0.0.1 that serves a folder and works as a proxy, so the program's fixed
host names reach it through http_proxy/https_proxy:
  GET http://newyork.kapeli.com/feeds/X.xml   -> <root>/newyork.kapeli.com/feeds/X.xml if that folder
                                                 exists, else <root>/kapeli/feeds/X.xml (all mirrors)
  CONNECT downloads.example:443               -> 200, then TLS with --cert/--key; the requests inside
                                                 are served from <root>/downloads.example/...
  GET /kapeli/feeds/X.xml (direct)            -> <root>/kapeli/feeds/X.xml
Options: --proxy-auth user:pass demands proxy credentials (407, Basic). The rules file (default
<root>/failing-hosts.txt, read on every request) makes hosts fail; one rule a line:
  <host or host/path pattern>  <status code> | refuse | slow <milliseconds>
e.g. "london.kapeli.com 500", "*.kapeli.com/feeds/*.tgz refuse", "newyork.kapeli.com slow 3000".
Python 3 standard library only. Each request is logged to stdout.
"""
import argparse
import base64
import fnmatch
import http.server
import os
import posixpath
import socketserver
import ssl
import sys
import time
import urllib.parse

HERE = os.path.dirname(os.path.abspath(__file__))
TYPES = {".tgz": "application/x-tar", ".xml": "text/xml", ".json": "application/json",
         ".txt": "text/plain", ".html": "text/html", ".png": "image/png"}
LOCAL_HOSTS = ("127.0.0.1", "localhost")


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    server_version = "VelocityStubServer/1.0"
    tunnel_host = None

    def do_CONNECT(self):
        host = self.path.rsplit(":", 1)[0]
        if not self.check_proxy_auth() or not self.apply_rules(host, "/"):
            return
        if self.server.ssl_context is None:
            return self.reply(502, b"no certificate: run make_cert.sh\n")
        self.send_response(200, "Connection established")
        self.end_headers()
        try:
            tls = self.server.ssl_context.wrap_socket(self.connection, server_side=True)
        except (ssl.SSLError, OSError) as e:
            self.log_message("TLS handshake with client failed for %s: %s", host, e)
            self.close_connection = True
            return
        self.connection = tls
        self.rfile = tls.makefile("rb")
        self.wfile = socketserver._SocketWriter(tls)
        self.tunnel_host = host
        self.close_connection = False

    def do_GET(self):
        self.serve(True)

    def do_HEAD(self):
        self.serve(False)

    def serve(self, body):
        url = urllib.parse.urlsplit(self.path)
        if self.tunnel_host:
            host = self.tunnel_host
        elif url.scheme:
            host = url.hostname or ""
            if not self.check_proxy_auth():
                return
        else:
            host = (self.headers.get("Host") or "").rsplit(":", 1)[0]
        path = urllib.parse.unquote(url.path or "/")
        if not self.apply_rules(host, path):
            return
        file = self.find_file(host, path)
        if file is None:
            return self.reply(404, b"not found\n", body=body)
        with open(file, "rb") as f:
            data = f.read()
        content_type = TYPES.get(os.path.splitext(file)[1].lower(), "application/octet-stream")
        self.reply(200, data, content_type, body)

    def find_file(self, host, path):
        parts = [p for p in posixpath.normpath(path).split("/") if p not in ("", ".", "..")]
        if host in LOCAL_HOSTS or not host:
            bases = [self.server.root]
        else:
            bases = [os.path.join(self.server.root, host)]
            if host == "kapeli.com" or host.endswith(".kapeli.com"):
                bases.append(os.path.join(self.server.root, "kapeli"))
        for base in bases:
            if os.path.isdir(base):
                file = os.path.join(base, *parts)
                return file if os.path.isfile(file) else None
        return None

    def check_proxy_auth(self):
        expected = self.server.proxy_auth
        if expected is None or self.headers.get("Proxy-Authorization", "").strip() == expected:
            return True
        self.reply(407, b"proxy authentication required\n",
                   headers={"Proxy-Authenticate": 'Basic realm="Velocity stub proxy"'})
        return False

    def apply_rules(self, host, path):
        """Returns False when a rule in the rules file answered (or dropped) the request."""
        try:
            with open(self.server.rules_file) as f:
                lines = f.read().splitlines()
        except OSError:
            return True
        for line in lines:
            words = line.split("#", 1)[0].split()
            if len(words) < 2:
                continue
            pattern, action = words[0], words[1]
            if not fnmatch.fnmatch(host + path if "/" in pattern else host, pattern):
                continue
            if action == "refuse":
                self.log_message("rule %s %s: dropping the connection", pattern, action)
                self.close_connection = True
                return False
            if action == "slow" and len(words) > 2:
                time.sleep(int(words[2]) / 1000.0)
                continue
            if action.isdigit():
                self.reply(int(action), ("failing by rule: %s %s\n" % (pattern, action)).encode())
                return False
        return True

    def reply(self, code, data, content_type="text/plain", body=True, headers=None):
        self.send_response(code)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        for name, value in (headers or {}).items():
            self.send_header(name, value)
        self.end_headers()
        if body:
            self.wfile.write(data)

    def log_request(self, code="-", size="-"):
        where = "https://" + self.tunnel_host + " " if self.tunnel_host else ""
        self.log_message('%s"%s" %s', where, self.requestline, code)

    def log_message(self, fmt, *args):
        sys.stdout.write("%s %s\n" % (self.log_date_time_string(), fmt % args))
        sys.stdout.flush()


class Server(http.server.ThreadingHTTPServer):
    daemon_threads = True


def main():
    parser = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    parser.add_argument("--port", type=int, default=int(os.environ.get("VELOCITY_STUB_PORT", "8123")),
                        help="port on 127.0.0.1 (0 picks a free one; default $VELOCITY_STUB_PORT or 8123)")
    parser.add_argument("--root", default=os.path.join(HERE, "www"), help="folder to serve")
    parser.add_argument("--cert", default=os.path.join(HERE, "certs", "server.pem"))
    parser.add_argument("--key", default=os.path.join(HERE, "certs", "server.key"))
    parser.add_argument("--proxy-auth", default=os.environ.get("VELOCITY_STUB_PROXY_AUTH") or None,
                        metavar="USER:PASS", help="demand these proxy credentials (407 until sent)")
    parser.add_argument("--rules", help="failing-hosts rules file (default <root>/failing-hosts.txt)")
    args = parser.parse_args()

    server = Server(("127.0.0.1", args.port), Handler)
    server.root = os.path.abspath(args.root)
    server.rules_file = args.rules or os.path.join(server.root, "failing-hosts.txt")
    server.proxy_auth = "Basic " + base64.b64encode(args.proxy_auth.encode()).decode() if args.proxy_auth else None
    server.ssl_context = None
    if os.path.isfile(args.cert) and os.path.isfile(args.key):
        server.ssl_context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        server.ssl_context.load_cert_chain(args.cert, args.key)
    print("listening on 127.0.0.1:%d, serving %s%s" % (server.server_address[1], server.root,
          "" if server.ssl_context else " (no certificate: CONNECT refused)"), flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
