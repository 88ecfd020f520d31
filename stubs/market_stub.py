#!/usr/bin/env python3
"""Stand-in for the app store, for runs and tests on this machine: a plain sign-in service, a small
working Market API server and the server of the APK files, bound to 127.0.0.1.

    python3 stubs/market_stub.py PORT EMAIL PASSWORD APK_FOLDER [BYTES_PER_SECOND]

Sign-in (POST /accounts/ClientLogin) answers Auth=<a fresh token> to the one account it was started
with, 403 to any other. The Market API (POST /market/api/ApiRequest) decodes the posted request,
answers 403 to a token it did not issue, and otherwise a gzipped Response whose group holds a
getAssetResponse: one installasset for an asset id with a file <assetId>.apk in APK_FOLDER, none
for another. The blob (GET /blob/<assetId>) sends that file in chunks at BYTES_PER_SECOND."""
import base64, gzip, os, secrets, sys, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs

PORT, EMAIL, PASSWORD, FOLDER = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
RATE = int(sys.argv[5]) if len(sys.argv) > 5 else 200000
CHUNK = 8192
tokens = set()


def read_varint(data, pos):
    value = shift = 0
    while True:
        byte = data[pos]
        pos += 1
        value |= (byte & 0x7F) << shift
        shift += 7
        if byte < 0x80:
            return value, pos


def parse(data, pos=0):
    """The fields of a protobuf message as {number: [values]}, and where it ends; a group is
    parsed up to its end marker into the same form."""
    fields = {}
    while pos < len(data):
        key, pos = read_varint(data, pos)
        number, wire = key >> 3, key & 7
        if wire == 4:
            break
        if wire == 0:
            value, pos = read_varint(data, pos)
        elif wire == 2:
            length, pos = read_varint(data, pos)
            value, pos = data[pos:pos + length], pos + length
        elif wire == 3:
            value, pos = parse(data, pos)
        else:
            size = 8 if wire == 1 else 4
            value, pos = data[pos:pos + size], pos + size
        fields.setdefault(number, []).append(value)
    return fields, pos


def varint(value):
    out = b""
    while value > 0x7F:
        out += bytes([value & 0x7F | 0x80])
        value >>= 7
    return out + bytes([value])


def field(number, payload):
    return varint(number << 3 | 2) + varint(len(payload)) + payload


def group(number, body):
    return varint(number << 3 | 3) + body + varint(number << 3 | 4)


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body=b""):
        self.send_response(status)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        form = parse_qs(self.rfile.read(int(self.headers["Content-Length"])).decode())
        if self.path == "/accounts/ClientLogin":
            if form.get("Email") != [EMAIL] or form.get("Passwd") != [PASSWORD]:
                return self.answer(403, b"Error=BadAuthentication\n")
            token = secrets.token_hex(16)
            tokens.add(token)
            return self.answer(200, ("SID=x\nLSID=x\nAuth=%s\n" % token).encode())
        request = parse(base64.urlsafe_b64decode(form["request"][0]))[0]
        context = parse(request[1][0])[0]
        if context.get(1, [b""])[0].decode() not in tokens:
            return self.answer(403)
        asset_id = parse(request[2][0][10][0])[0][1][0].decode()
        assets = b""
        if os.path.isfile(os.path.join(FOLDER, asset_id + ".apk")):
            url = "http://%s/blob/%s" % (self.headers["Host"], asset_id)
            assets = group(1, field(6, url.encode()) + field(13, b"MarketDA") + field(14, secrets.token_hex(8).encode()))
        self.answer(200, gzip.compress(group(1, field(9, assets))))

    def do_GET(self):
        path = os.path.join(FOLDER, self.path[len("/blob/"):] + ".apk")
        if not self.path.startswith("/blob/") or not os.path.isfile(path):
            return self.answer(404)
        self.send_response(200)
        self.send_header("Content-Length", str(os.path.getsize(path)))
        self.end_headers()
        with open(path, "rb") as apk:
            try:
                while chunk := apk.read(CHUNK):
                    self.wfile.write(chunk)
                    time.sleep(len(chunk) / RATE)
            except ConnectionError:
                pass


ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
