#!/usr/bin/env python3
"""Stand-in for SQL Server, which can't be had here: a small TDS 7.4 server on 127.0.0.1 that runs
what BranoRen.DBClient and SysUtil.RunSql send on SQLite, written from those callers.

It answers PRELOGIN (no encryption) and LOGIN7, SQL batches and sp_executesql RPCs. The T-SQL it
takes is what the library sends: bare or EXEC procedure calls with positional or @name= arguments,
INSERT without INTO, N'...' literals, statements back to back with no separator, @name parameters.
Procedures come from CREATE PROCEDURE batches (the schema file is GO-separated) and run with their
parameters bound. Results go back as COLMETADATA/ROW/DONE, failures as an ERROR token.

    python3 sqlserver.py --port 0 --schema schema.sql    (prints "listening on PORT")
"""
import argparse
import re
import socketserver
import sqlite3
import struct
import threading

TOKEN = re.compile(r"""(?P<ws>\s+|--[^\n]*|/\*.*?\*/)
    |(?P<str>N?'(?:[^']|'')*')
    |(?P<var>@@?\w+)
    |(?P<word>\[[^\]]*\]|[A-Za-z_#][\w$#]*)
    |(?P<num>\d+(?:\.\d*)?(?:[eE][-+]?\d+)?)
    |(?P<op>.)""", re.S | re.X)
STARTERS = {"SELECT", "INSERT", "UPDATE", "DELETE", "EXEC", "EXECUTE", "CREATE", "DROP"}
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # SQL_Latin1_General_CP1_CI_AS


class SqlError(Exception):
    def __init__(self, number, message):
        Exception.__init__(self, message)
        self.number = number


def tokens(text):
    return [(m.lastgroup, m.group()) for m in TOKEN.finditer(text)]


def statements(toks):
    """Splits a batch into statements: at ';' and at a statement keyword outside parentheses."""
    out, cur, words, depth = [], [], [], 0
    for kind, text in toks:
        up = text.upper()
        if text == ";" and depth == 0:
            out.append(cur)
            cur, words = [], []
            continue
        if kind == "word" and depth == 0 and up in STARTERS and words:
            insert_select = up == "SELECT" and words[0] == "INSERT" and "VALUES" not in words
            if not insert_select and words[-1] not in ("UNION", "ALL", "EXCEPT", "INTERSECT"):
                out.append(cur)
                cur, words = [], []
        depth += (text == "(") - (text == ")")
        cur.append((kind, text))
        if kind == "word":
            words.append(up)
    out.append(cur)
    return [s for s in out if any(k != "ws" for k, _ in s)]


def to_sqlite(toks):
    """T-SQL spellings that SQLite reads otherwise: N'..', INSERT without INTO, ISNULL."""
    out, prev = [], ""
    for kind, text in toks:
        if kind == "str" and text[0] in "Nn":
            text = text[1:]
        elif kind == "word" and text.upper() == "ISNULL":
            text = "IFNULL"
        elif kind == "word" and prev == "INSERT" and text.upper() != "INTO":
            text = "INTO " + text
        if kind != "ws":
            prev = text.upper()
        out.append(text)
    return "".join(out)


def split_commas(toks):
    parts, cur, depth = [], [], 0
    for kind, text in toks:
        if text == "," and depth == 0:
            parts.append(cur)
            cur = []
            continue
        depth += (text == "(") - (text == ")")
        cur.append((kind, text))
    parts.append(cur)
    return [[t for t in p if t[0] != "ws"] for p in parts if any(k != "ws" for k, _ in p)]


class Engine:
    def __init__(self):
        self.db = sqlite3.connect(":memory:", check_same_thread=False, isolation_level=None)
        self.procs = {}
        self.lock = threading.Lock()

    def value(self, toks, params):
        return self.db.execute("SELECT " + to_sqlite(toks), params).fetchone()[0]

    def run_batch(self, text, params):
        """Runs one batch; returns a list of (columns, rows) result sets and row counts."""
        with self.lock:
            toks = tokens(text)
            words = [t.upper() for k, t in toks if k == "word"]
            if words[:2] in (["CREATE", "PROCEDURE"], ["CREATE", "PROC"]):
                self.create_procedure(toks)
                return [None]
            results = []
            for i, stmt in enumerate(statements(toks)):
                results.extend(self.run_statement(stmt, params, i == 0))
            return results

    def create_procedure(self, toks):
        at = [i for i, (k, t) in enumerate(toks) if k != "ws"]
        name = toks[at[2]][1].strip("[]").lower()
        body_at = next(i for i in at if toks[i][0] == "word" and toks[i][1].upper() == "AS")
        declared = []
        for part in split_commas(toks[at[3]:body_at]):
            eq = next((i for i, t in enumerate(part) if t[1] == "="), None)
            declared.append((part[0][1][1:].lower(), self.value(part[eq + 1:], {}) if eq else SqlError))
        self.procs[name] = (declared, "".join(t for _, t in toks[body_at + 1:]))

    def run_statement(self, stmt, params, first):
        body = [t for t in stmt if t[0] != "ws"]
        verb = body[0][1].upper()
        if verb in ("EXEC", "EXECUTE"):
            return self.call(body[1][1], body[2:], params)
        if first and verb not in STARTERS:
            return self.call(body[0][1], body[1:], params)
        try:
            cur = self.db.execute(to_sqlite(stmt), params)
        except sqlite3.Error as e:
            raise SqlError(50000, str(e))
        if cur.description is None:
            return [cur.rowcount if cur.rowcount >= 0 else None]
        return [([d[0] for d in cur.description], cur.fetchall())]

    def call(self, name, args, params):
        name = name.strip("[]")
        if name.lower() not in self.procs:
            raise SqlError(2812, "Could not find stored procedure '%s'." % name)
        declared, body = self.procs[name.lower()]
        bound = {}
        for i, arg in enumerate(split_commas(args)):
            if len(arg) > 2 and arg[0][0] == "var" and arg[1][1] == "=":
                bound[arg[0][1][1:].lower()] = self.value(arg[2:], params)
            elif i < len(declared):
                bound[declared[i][0]] = self.value(arg, params)
        for pname, default in declared:
            if pname not in bound:
                if default is SqlError:
                    raise SqlError(201, "Procedure or function '%s' expects parameter '@%s', which was not "
                                   "supplied." % (name, pname))
                bound[pname] = default
        results = []
        for stmt in statements(tokens(body)):
            results.extend(self.run_statement(stmt, bound, False))
        return results


def b_varchar(s):
    return bytes([len(s)]) + s.encode("utf-16-le")


def token(kind, body):
    return bytes([kind]) + struct.pack("<H", len(body)) + body


def done(status, count=0, command=0):
    return struct.pack("<BHHQ", 0xFD, status, command, count)


def result_set(columns, rows):
    """COLMETADATA and ROW tokens; whole numbers that fit 32 bits go as int, text as nvarchar(max)."""
    kinds = []
    for c in range(len(columns)):
        vals = [r[c] for r in rows if r[c] is not None]
        if vals and all(isinstance(v, int) for v in vals):
            kinds.append(4 if all(-2 ** 31 <= v < 2 ** 31 for v in vals) else 8)
        elif vals and all(isinstance(v, (int, float)) for v in vals):
            kinds.append("float")
        else:
            kinds.append("text")
    out = bytearray(struct.pack("<BH", 0x81, len(columns)))
    for name, kind in zip(columns, kinds):
        out += struct.pack("<IH", 0, 0x01)
        if kind == "text":
            out += b"\xE7\xFF\xFF" + COLLATION
        else:
            out += bytes([0x26, kind]) if kind != "float" else b"\x6D\x08"
        out += b_varchar(name)
    for row in rows:
        out.append(0xD1)
        for v, kind in zip(row, kinds):
            if kind == "text":
                if v is None:
                    out += b"\xFF" * 8
                else:
                    data = str(v).encode("utf-16-le")
                    out += struct.pack("<Q", len(data))
                    out += (struct.pack("<I", len(data)) + data if data else b"") + b"\0\0\0\0"
            elif v is None:
                out.append(0)
            elif kind == "float":
                out += b"\x08" + struct.pack("<d", v)
            else:
                out += bytes([kind]) + v.to_bytes(kind, "little", signed=True)
    return bytes(out)


def read_value(buf, pos):
    """Reads one RPC parameter's TYPE_INFO and value; returns (value, new position)."""
    kind = buf[pos]
    if kind in (0x26, 0x68, 0x6D):  # INTN, BITN, FLTN
        n = buf[pos + 2]
        raw = buf[pos + 3:pos + 3 + n]
        pos += 3 + n
        if n == 0:
            return None, pos
        if kind == 0x6D:
            return struct.unpack("<d" if n == 8 else "<f", raw)[0], pos
        return int.from_bytes(raw, "little", signed=True), pos
    if kind in (0xE7, 0xEF, 0xA7, 0xAF):  # NVARCHAR, NCHAR, VARCHAR, CHAR
        codec = "utf-16-le" if kind in (0xE7, 0xEF) else "latin-1"
        maxlen, = struct.unpack_from("<H", buf, pos + 1)
        pos += 8
        if maxlen != 0xFFFF:
            n, = struct.unpack_from("<H", buf, pos)
            if n == 0xFFFF:
                return None, pos + 2
            return buf[pos + 2:pos + 2 + n].decode(codec), pos + 2 + n
        total, = struct.unpack_from("<Q", buf, pos)
        pos += 8
        if total == 0xFFFFFFFFFFFFFFFF:
            return None, pos
        data = bytearray()
        while True:
            n, = struct.unpack_from("<I", buf, pos)
            data += buf[pos + 4:pos + 4 + n]
            pos += 4 + n
            if n == 0:
                return data.decode(codec), pos
    raise SqlError(8016, "The stand-in does not take parameters of TDS type 0x%02X." % kind)


def rpc(buf):
    """sp_executesql: returns (statement, parameters)."""
    pos = struct.unpack_from("<I", buf, 0)[0]
    if struct.unpack_from("<HH", buf, pos) != (0xFFFF, 10):
        raise SqlError(2812, "The stand-in takes no RPC but sp_executesql.")
    pos += 6
    values = []
    while pos < len(buf):
        n = buf[pos]
        name = buf[pos + 1:pos + 1 + 2 * n].decode("utf-16-le")
        value, pos = read_value(buf, pos + 2 + 2 * n)
        values.append((name, value))
    return values[0][1], {n[1:].lower(): v for n, v in values[2:]}


class Handler(socketserver.BaseRequestHandler):
    def read_message(self):
        """Joins a message's packets up to the one marked end of message; (None, None) once the client is gone."""
        payload = bytearray()
        while True:
            head = self.read(8)
            part = head and self.read(struct.unpack(">H", head[2:4])[0] - 8)
            if part is None:
                return None, None
            payload += part
            if head[1] & 1:
                return head[0], bytes(payload)

    def read(self, n):
        data = bytearray()
        while len(data) < n:
            chunk = self.request.recv(n - len(data))
            if not chunk:
                return None
            data += chunk
        return bytes(data)

    def send(self, payload):
        for i, at in enumerate(range(0, max(len(payload), 1), 4088)):
            part = payload[at:at + 4088]
            last = at + 4088 >= len(payload)
            self.request.sendall(struct.pack(">BBHHBB", 4, 1 if last else 0, len(part) + 8, 0, (i + 1) % 256, 0)
                                 + part)

    def handle(self):
        engine = self.server.engine
        while True:
            kind, payload = self.read_message()
            if kind is None:
                return
            if kind == 0x12:  # PRELOGIN: version, encryption not supported
                self.send(bytes([0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2]))
            elif kind == 0x10:  # LOGIN7
                self.send(token(0xE3, b"\x01" + b_varchar("master") + b_varchar("master"))
                          + token(0xE3, b"\x07\x05" + COLLATION + b"\x00")
                          + token(0xAD, b"\x01\x74\x00\x00\x04" + b_varchar("Microsoft SQL Server") + b"\x10\0\0\0")
                          + done(0))
            elif kind in (0x01, 0x03):  # SQL batch, RPC
                self.send(self.execute(engine, kind, payload))
            elif kind == 0x06:  # attention
                self.send(done(0x20))

    def execute(self, engine, kind, payload):
        out = bytearray()
        try:
            if kind == 0x01:
                text, params = payload[struct.unpack_from("<I", payload)[0]:].decode("utf-16-le"), {}
            else:
                text, params = rpc(payload)
            for result in engine.run_batch(text, params):
                if isinstance(result, tuple):
                    out += result_set(*result) + done(0x11, len(result[1]), 0xC1)
                else:
                    out += done(0x01 if result is None else 0x11, result or 0)
        except Exception as e:
            number = e.number if isinstance(e, SqlError) else 50000
            message = str(e).encode("utf-16-le")
            out += token(0xAA, struct.pack("<IBBH", number, 1, 16, len(message) // 2) + message
                         + b_varchar("sqlserver-stub") + b_varchar("") + struct.pack("<I", 1))
            return bytes(out) + done(0x02)
        return bytes(out) + done(0)


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


def main():
    parser = argparse.ArgumentParser(description="SQL Server stand-in on SQLite")
    parser.add_argument("--port", type=int, default=1433)
    parser.add_argument("--schema", help="T-SQL file, batches separated by GO lines")
    args = parser.parse_args()
    engine = Engine()
    if args.schema:
        with open(args.schema, encoding="utf-8") as f:
            for batch in re.split(r"(?im)^\s*GO\s*$", f.read()):
                if any(k != "ws" for k, _ in tokens(batch)):
                    engine.run_batch(batch, {})
    server = Server(("127.0.0.1", args.port), Handler)
    server.engine = engine
    print("listening on %d" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
