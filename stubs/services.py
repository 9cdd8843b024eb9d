#!/usr/bin/env python3
"""Stand-in for the outside services the programs call (for tests and for trying the programs on a machine
without them). It replaces:
  HTTP (setting WebServices/Url, default http://localhost:8765/)
    GET /nbp/c/{yyyy-MM-dd}   NBP exchange rates, table C (buying/selling); 404 at weekends  (data: nbp.json)
    GET /postcode/{code}      town of a Polish post code                                      (data: postcodes.csv)
    GET /iban/{account}       bank of a Polish account number (NRB), from its sort code       (data: banks.csv)
    GET /company/{nip}        company data by NIP                                             (data: companies.json)
    /license, /update, /earchive  the maker's licence, update and e-archive services: always refused (403)
  SMTP (settings Mail/Server, Mail/Port, default port 2525)
    the mail server: each received message is stored as a .eml file in the folder given on the command line.
Listens on localhost only. Python 3 standard library only.

usage: python3 stubs/services.py MAIL_FOLDER [--http PORT] [--smtp PORT]
"""
import argparse
import csv
import datetime
import http.server
import json
import math
import os
import re
import socketserver
import threading
import urllib.parse

HERE = os.path.dirname(os.path.abspath(__file__))


def load_json(name):
    with open(os.path.join(HERE, name), encoding="utf-8") as f:
        return json.load(f)


def load_csv(name):
    with open(os.path.join(HERE, name), encoding="utf-8", newline="") as f:
        return {row[0]: row[1] for row in csv.reader(line for line in f if not line.startswith("#"))}


NBP = load_json("nbp.json")
POSTCODES = load_csv("postcodes.csv")
BANKS = load_csv("banks.csv")
COMPANIES = load_json("companies.json")["companies"]


def digits(text):
    return re.sub(r"\D", "", text)


def table_c(day):
    """Table C of a weekday: the base table moved by a small deterministic swing for the day; None at weekends."""
    date = datetime.date.fromisoformat(day)
    if date.weekday() >= 5:
        return None
    days = (date - datetime.date.fromisoformat(NBP["date"])).days
    number = sum(1 for d in range(date.timetuple().tm_yday) if (date - datetime.timedelta(days=d)).weekday() < 5)
    rates = []
    for i, rate in enumerate(NBP["rates"]):
        factor = 1 + 0.02 * math.sin(days * (0.3 + 0.05 * i))
        places = 6 if rate["bid"] < 0.1 else 4
        rates.append({"currency": rate["currency"], "code": rate["code"],
                      "bid": round(rate["bid"] * factor, places), "ask": round(rate["ask"] * factor, places)})
    return {"table": "C", "no": "%03d/C/NBP/%d" % (number, date.year), "rates": rates}


def postcode(code):
    code = digits(code)
    code = code[:2] + "-" + code[2:]
    return {"code": code, "city": POSTCODES[code]} if code in POSTCODES else None


def iban(account):
    nrb = digits(account)
    # NRB: 2 check digits, 8-digit settlement number (bank = its first 4 digits), 16-digit account
    return {"account": nrb, "bank": BANKS[nrb[2:6]]} if len(nrb) == 26 and nrb[2:6] in BANKS else None


def company(nip):
    return COMPANIES.get(digits(nip))


LOOKUPS = {"nbp": lambda key: table_c(key[2:]) if key.startswith("c/") else None,
           "postcode": postcode, "iban": iban, "company": company}
REFUSED = ("license", "update", "earchive")


class HTTPHandler(http.server.BaseHTTPRequestHandler):
    def answer(self, body):
        path = urllib.parse.urlsplit(self.path).path.strip("/")
        service, _, key = path.partition("/")
        if service in REFUSED:
            return self.reply(403, "text/plain", "refused", body)
        try:
            result = LOOKUPS[service](urllib.parse.unquote(key)) if service in LOOKUPS else None
        except ValueError:
            result = None
        if result is None:
            return self.reply(404, "text/plain", "not found", body)
        self.reply(200, "application/json", json.dumps(result, ensure_ascii=False, separators=(",", ":")), body)

    def reply(self, status, content_type, text, body=True):
        data = text.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type + "; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        if body:
            self.wfile.write(data)

    def do_GET(self):
        self.answer(True)

    def do_HEAD(self):
        self.answer(False)

    def do_PUT(self):
        self.rfile.read(int(self.headers.get("Content-Length", 0)))
        self.answer(True)


class SMTPHandler(socketserver.StreamRequestHandler):
    def send(self, line):
        self.wfile.write((line + "\r\n").encode("ascii"))

    def handle(self):
        self.send("220 localhost stand-in SMTP")
        count = 0
        for raw in self.rfile:
            command = raw.decode("utf-8", "replace").strip()
            verb = command[:4].upper()
            if verb == "EHLO":
                self.send("250-localhost")
                self.send("250 8BITMIME")
            elif verb in ("HELO", "MAIL", "RCPT", "RSET", "NOOP"):
                self.send("250 OK")
            elif verb == "DATA":
                self.send("354 End data with <CR><LF>.<CR><LF>")
                lines = []
                for line in self.rfile:
                    if line.rstrip(b"\r\n") == b".":
                        break
                    lines.append(line[1:] if line.startswith(b"..") else line)
                count += 1
                name = "%s-%d-%d.eml" % (datetime.datetime.now().strftime("%Y%m%d%H%M%S%f"), os.getpid(), count)
                with open(os.path.join(self.server.folder, name), "wb") as f:
                    f.writelines(lines)
                self.send("250 OK stored " + name)
            elif verb == "QUIT":
                self.send("221 Bye")
                return
            else:
                self.send("500 Command not recognized")


def main():
    parser = argparse.ArgumentParser(description="Stand-in for the programs' outside services (HTTP and SMTP).")
    parser.add_argument("mail", help="folder where received e-mails are stored as .eml files")
    parser.add_argument("--http", type=int, default=8765, help="HTTP port (default 8765)")
    parser.add_argument("--smtp", type=int, default=2525, help="SMTP port (default 2525)")
    args = parser.parse_args()
    os.makedirs(args.mail, exist_ok=True)

    socketserver.ThreadingTCPServer.allow_reuse_address = True
    smtp = socketserver.ThreadingTCPServer(("localhost", args.smtp), SMTPHandler)
    smtp.folder = args.mail
    smtp.daemon_threads = True
    threading.Thread(target=smtp.serve_forever, daemon=True).start()
    http_server = http.server.ThreadingHTTPServer(("localhost", args.http), HTTPHandler)
    print("stand-ins: http://localhost:%d/ smtp localhost:%d mail %s" % (args.http, args.smtp, args.mail), flush=True)
    http_server.serve_forever()


if __name__ == "__main__":
    main()
