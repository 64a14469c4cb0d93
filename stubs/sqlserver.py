#!/usr/bin/env python3
# Stands in for SQL Server: speaks TDS on localhost:1433 and runs the statements on SQLite.
# Given a command, serves while it runs and exits with its status.
import datetime as D, os, re, socketserver as S, sqlite3, subprocess, sys, tempfile, threading
from struct import pack as P, unpack_from as U
C = bytes.fromhex('0904d00034')
E = D.datetime(1900, 1, 1)
T = {int: b'\x26\x04', str: b'\xe7\x40\x1f' + C, D.datetime: b'\x6f\x08'}
DB = os.path.join(tempfile.mkdtemp(), 'wpisy.db')
sqlite3.register_converter('DATETIME', lambda b: D.datetime.fromisoformat(b.decode()))


def tsql(q):
    q = re.sub(r'(?i)\[dbo\]\.|\(MAX\)', '', q)
    m = re.match(r'(?is)\s*SELECT\s+TOP\s*\((\d+)\)(.*)', q)
    return 'SELECT%s LIMIT %s' % (m[2], m[1]) if m else q


def done(st, n):
    return b'\xfd' + P('<HHQ', st, 0, n)


def env(t, new, old):
    b = bytes([t, len(new)]) + new + bytes([len(old)]) + old
    return b'\xe3' + P('<H', len(b)) + b


def bv(s):
    return bytes([len(s)]) + s.encode('utf-16le')


def value(v, k):
    if v is None:
        return b'\xff\xff' if k is str else b'\0'
    if k is int:
        return b'\x04' + P('<i', v)
    if k is str:
        return P('<H', len(v) * 2) + v.encode('utf-16le')
    d = v - E
    return b'\x08' + P('<iI', d.days, round((d.seconds * 10**6 + d.microseconds) * 3 / 10**4))


def params(b, i):
    ps = []
    while i < len(b):
        n = b[i]
        name, t, i = b[i + 1:i + 1 + 2 * n].decode('utf-16le'), b[i + 2 + 2 * n], i + 3 + 2 * n
        if t == 0xE7 and U('<H', b, i)[0] == 0xFFFF:
            n, v, i = U('<Q', b, i + 7)[0], b'', i + 15
            while n != 2**64 - 1:
                n, i = U('<I', b, i)[0], i + 4
                if not n:
                    break
                v, i = v + b[i:i + n], i + n
            v = None if n else v.decode('utf-16le')
        elif t == 0xE7:
            n, i = U('<H', b, i + 7)[0], i + 9
            v, i = (None, i) if n == 0xFFFF else (b[i:i + n].decode('utf-16le'), i + n)
        else:
            n, i = b[i + 1], i + 2
            v = None if not n else U('<i', b, i)[0] if t == 0x26 else E + D.timedelta(
                days=U('<i', b, i)[0], microseconds=round(U('<I', b, i + 4)[0] * 10**4 / 3))
            i += n
        ps.append((name[1:], v))
    return ps


def result(c):
    if not c.description:
        return done(0x10, c.rowcount)
    rows = c.fetchall()
    ks = [next((type(v) for v in col if v is not None), str) for col in zip(*rows)] or [str] * len(c.description)
    b = b'\x81' + P('<H', len(ks)) + b''.join(P('<IH', 0, 1) + T[k] + bv(d[0]) for d, k in zip(c.description, ks))
    return b + b''.join(b'\xd1' + b''.join(map(value, r, ks)) for r in rows) + done(0x10, len(rows))


class Połączenie(S.StreamRequestHandler):
    def handle(self):
        c = sqlite3.connect(DB, 30, sqlite3.PARSE_DECLTYPES, None)
        while True:
            b, st = b'', 0
            while not st & 1:
                h = self.rfile.read(8)
                if len(h) < 8:
                    return
                t, st, n = U('>BBH', h)
                b += self.rfile.read(n - 8)
            if t == 0x12:
                a = P('>BHHBHHB', 0, 11, 6, 1, 17, 1, 255) + bytes([11, 0, 0, 0, 0, 0, 2])
            elif t == 0x10:
                ack = b'\x01\x74\0\0\x04' + bv('S') + bytes([11, 0, 0, 0])
                a = env(7, C, b'') + b'\xad' + P('<H', len(ack)) + ack + done(0, 0)
            elif t == 0x0E:
                r = U('<H', b, U('<I', b)[0])[0]
                c.execute({5: 'BEGIN IMMEDIATE', 7: 'COMMIT', 8: 'ROLLBACK'}[r]) if r == 5 or c.in_transaction else 0
                a = (env(8, bytes(8), b'') if r == 5 else env(r + 2, b'', bytes(8))) + done(0, 0)
            else:
                b = b[U('<I', b)[0]:]
                ps = [('', b.decode('utf-16le'))] if t == 1 else params(b, 6)
                try:
                    a = result(c.execute(tsql(ps[0][1]), dict(ps[2:])))
                except sqlite3.Error as e:
                    m = str(e)
                    e = P('<iBBH', 50000, 1, 16, len(m)) + m.encode('utf-16le') + b'\0\0' + P('<i', 1)
                    a = b'\xaa' + P('<H', len(e)) + e + done(2, 0)
            for i in range(0, len(a), 4000):
                self.wfile.write(P('>BBHHBB', 4, i + 4000 >= len(a), len(a[i:i + 4000]) + 8, 0, 1, 0) + a[i:i + 4000])


with open(os.path.join(os.path.dirname(__file__), '../src/Model/Wpisy.sql'), encoding='utf-8') as f:
    sqlite3.connect(DB).executescript(tsql(f.read()))
S.ThreadingTCPServer.allow_reuse_address = S.ThreadingTCPServer.daemon_threads = True
serwer = S.ThreadingTCPServer(('localhost', 1433), Połączenie)
if sys.argv[1:]:
    threading.Thread(target=serwer.serve_forever, daemon=True).start()
    sys.exit(subprocess.call(sys.argv[1:]))
serwer.serve_forever()
