# Stand-in for the Bank of Russia's server, which these machines can't reach: it answers
# /scripts/XML_dynamic.asp from the rates in rates.csv beside it. The program reaches it as its
# HTTP proxy (http_proxy=http://127.0.0.1:PORT), so the URL in src/Program.cs stays as it is.
# Usage: python3 stubs/cbr.py [PORT]   (8080 when none)
import os
import sys
from datetime import datetime, timedelta
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

DAYS = ["Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun"]
RATES = {}
with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "rates.csv")) as table:
    for line in table:
        code, day, nominal, value = line.strip().split(";")
        RATES[code, day] = (nominal, value)


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        if url.path != "/scripts/XML_dynamic.asp":
            self.send_error(404)
            return
        query = parse_qs(url.query)
        code = query["VAL_NM_RQ"][0]
        start, end = (datetime.strptime(query[name][0], "%d/%m/%Y") for name in ("date_req1", "date_req2"))
        xml = '<?xml version="1.0" encoding="windows-1251"?><ValCurs ID="%s" DateRange1="%s" DateRange2="%s" name="Foreign Currency Market Dynamic">' % (
            code, start.strftime("%d.%m.%Y"), end.strftime("%d.%m.%Y"))
        day = start
        while day <= end:
            rate = RATES.get((code, DAYS[day.weekday()]))
            if rate:
                xml += '<Record Date="%s" Id="%s"><Nominal>%s</Nominal><Value>%s</Value></Record>' % (
                    (day.strftime("%d.%m.%Y"), code) + rate)
            day += timedelta(days=1)
        body = (xml + "</ValCurs>").encode("windows-1251")
        self.send_response(200)
        self.send_header("Content-Type", "text/xml")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8080), Handler).serve_forever()
