#!/usr/bin/python3
# Stand-in for the relay server (not the real thing): one WebSocket endpoint that plays relay and
# technician for a single RemoteAgent, for local runs and tests. It hands out session tokens,
# lists technicians, answers requests, resumes a token after a dropped socket and sends the
# technician's frames (chat, clip, quality, keyframe, monitor, input, files, fs_*) from its stdin
# console, a script file or -c arguments. Every JSON message received is printed as one line on
# stdout; video (0x01, Annex B) is appended to an .h264 file, received files go to a folder;
# everything else is reported on stderr. Needs Debian's python3-websockets (10.4).
import argparse, asyncio, json, os, secrets, shlex, sys, threading
import websockets

A = None          # parsed arguments
TECHS = []        # [{"id": n, "name": s}]
SESS = {}         # token -> technician id accepted on it (None while choosing)
ws = None         # the agent's current socket
tok = None        # token of the current socket
pending = None    # technician id of an unanswered request (--on-request wait)
seen = []         # every JSON message received, for `wait`
news = None       # asyncio.Event, set on each message
rx = {}           # incoming transfers: id -> [file, path, size, written]
tx = {}           # outgoing transfers: id -> reason once stopped (None while running)
video = None
counts = {"video": 0, "cursor": 0}
rid = [0]
fid = [0]


class Quit(Exception):
    pass


def err(*a):
    print(*a, file=sys.stderr, flush=True)


def parse_techs(spec):
    out = []
    for part in filter(None, (p.strip() for p in spec.split(","))):
        i, _, n = part.partition(":")
        out.append({"id": int(i), "name": n or "상담원 %s" % i})
    return out


async def send(obj):
    if ws is None:
        err("! not connected, not sent:", obj.get("t") if isinstance(obj, dict) else "binary")
        return False
    try:
        await ws.send(obj if isinstance(obj, bytes) else json.dumps(obj, ensure_ascii=False))
    except websockets.ConnectionClosed:
        return False
    if isinstance(obj, dict):
        err("> " + json.dumps(obj, ensure_ascii=False)[:200])
    return True


async def welcome(t):
    await send({"t": "welcome", "token": t})
    await send({"t": "techs", "list": TECHS})


async def accept(tech):
    global pending
    pending = None
    if tok in SESS:
        SESS[tok] = tech
    name = next((x["name"] for x in TECHS if x["id"] == tech), "")
    await send({"t": "accepted", "tech": tech, "name": name})


async def accept_later(tech):
    await asyncio.sleep(A.accept_delay)
    if pending == tech:     # not cancelled meanwhile
        await accept(tech)


async def on_json(text):
    global tok, pending
    try:
        m = json.loads(text)
    except ValueError:
        err("! bad json:", text[:200])
        return
    print(json.dumps(m, ensure_ascii=False, separators=(",", ":")), flush=True)
    seen.append(m)
    news.set()
    t = m.get("t") if isinstance(m, dict) else None
    if t == "hello":
        given = m.get("token")
        if given is None:
            tok = secrets.token_hex(16)
            SESS[tok] = None
            await welcome(tok)
        elif given in SESS:
            tok = given
            await send({"t": "resumed"})
            if SESS[tok] is None:
                await welcome(tok)
            else:
                await send({"t": "link", "state": "restored"})
        else:
            await send({"t": "bye", "reason": "resume_failed"})
            await ws.close()
    elif t == "request":
        tech = m.get("tech")
        if not any(x["id"] == tech for x in TECHS):
            await send({"t": "request_end", "reason": "unavailable"})
        elif A.on_request == "accept":
            pending = tech
            asyncio.ensure_future(accept_later(tech))
        elif A.on_request == "wait":
            pending = tech
            err("# request for technician %s: type accept or decline <reason>" % tech)
        else:
            await send({"t": "request_end", "reason": A.on_request})
    elif t == "cancel_request":
        pending = None
        await send({"t": "request_end", "reason": "cancelled"})
    elif t == "bye":
        SESS.pop(tok, None)
        await ws.close()
    elif t == "file_begin":
        await rx_begin(m)
    elif t == "file_end":
        i = m.get("id")
        if i in tx:
            tx[i] = "ok" if m.get("ok") else m.get("reason", "failed")
        elif i in rx:
            await rx_end(i, m)


async def rx_begin(m):
    i, size = m.get("id"), m.get("size")
    name = os.path.basename(str(m.get("name", "")).replace("\\", "/")) or "file"
    os.makedirs(A.files, exist_ok=True)
    path = os.path.join(A.files, name)
    rx[i] = [open(path, "wb"), path, size, 0]
    err("# receiving %s (%s bytes) -> %s" % (name, size, path))


async def rx_end(i, m):
    f, path, size, n = rx.pop(i)
    f.close()
    if "ok" in m and not m["ok"]:
        os.remove(path)
        err("# transfer %s stopped by the agent: %s" % (i, m.get("reason")))
    elif n != size:
        os.remove(path)
        await send({"t": "file_end", "id": i, "ok": False, "reason": "invalid"})
    else:
        err("# received %s" % path)
        await send({"t": "file_end", "id": i, "ok": True, "path": os.path.abspath(path)})


async def on_binary(b):
    global video
    if not b:
        return
    if b[0] == 0x01 and len(b) >= 11:
        if video is None:
            video = open(A.video, "wb")
        video.write(b[11:])
        video.flush()
        counts["video"] += 1
        if counts["video"] == 1 or b[2] & 1:
            err("# video frame %d monitor %d key=%d %d bytes" % (counts["video"], b[1], b[2] & 1, len(b) - 11))
    elif b[0] == 0x02 and len(b) >= 5:
        counts["cursor"] += 1
        if A.cursor:
            with open(A.cursor, "wb") as f:
                f.write(b[5:])
        err("# cursor shape hot=%d,%d png %d bytes" % (b[1] | b[2] << 8, b[3] | b[4] << 8, len(b) - 5))
    elif b[0] == 0x03 and len(b) >= 5:
        i = int.from_bytes(b[1:5], "big")
        r = rx.get(i)
        if r is not None:
            r[0].write(b[5:])
            r[3] += len(b) - 5
    else:
        err("# binary type 0x%02x, %d bytes" % (b[0], len(b)))


async def handler(sock, path=None):
    global ws, tok
    if sock.path != A.path:
        await sock.close(1008, "unknown path")
        return
    if ws is not None:
        ws.transport.abort()
    ws, tok = sock, None
    err("# agent connected from %s:%s" % sock.remote_address[:2])
    try:
        async for msg in sock:
            await (on_binary(msg) if isinstance(msg, bytes) else on_json(msg))
    except websockets.ConnectionClosed:
        pass
    finally:
        if ws is sock:
            ws = None
            for r in list(rx):
                rx.pop(r)[0].close()
        err("# agent disconnected (code %s)" % sock.close_code)


async def heartbeat():
    while A.hb > 0:
        await asyncio.sleep(A.hb)
        if ws is not None:
            try:
                await ws.send('{"t":"hb"}')
            except websockets.ConnectionClosed:
                pass


async def send_file(path):
    fid[0] += 1
    i = fid[0]          # technician ids keep the top bit clear
    size = os.path.getsize(path)
    tx[i] = None
    await send({"t": "file_begin", "id": i, "name": os.path.basename(path), "size": size})
    with open(path, "rb") as f:
        while tx[i] is None:
            data = f.read(65536)
            if not data:
                break
            if not await send(b"\x03" + i.to_bytes(4, "big") + data):
                tx[i] = "link_lost"
            await asyncio.sleep(0)
    if tx[i] is None:
        await send({"t": "file_end", "id": i})
    elif tx[i] == "cancel":
        await send({"t": "file_end", "id": i, "ok": False, "reason": "cancelled"})
    err("# sendfile %s: data sent, agent answer follows as file_end" % path)


async def command(line, pos):
    """Runs one console/script line. pos is the caller's index into seen (for wait)."""
    global pending
    w = line.strip().split(None, 1)
    if not w or w[0].startswith("#"):
        return pos
    c, rest = w[0], (w[1] if len(w) > 1 else "")
    a = shlex.split(rest) if c not in ("chat", "clip", "send", "fs") else []
    if c == "accept":
        tech = int(a[0]) if a else pending if pending is not None else (TECHS[0]["id"] if TECHS else 1)
        await accept(tech)
    elif c == "decline":
        pending = None
        await send({"t": "request_end", "reason": a[0] if a else "declined"})
    elif c == "techs":
        TECHS[:] = parse_techs(rest)
        await send({"t": "techs", "list": TECHS})
    elif c in ("chat", "clip"):
        await send({"t": c, "text": rest})
    elif c == "keyframe":
        await send({"t": "keyframe"})
    elif c == "quality":
        q = {"t": "quality", "fps": int(a[0]), "kbps": int(a[1])}
        if len(a) > 2:
            q["original"] = a[2].lower() in ("1", "true", "original")
        await send(q)
    elif c == "monitor":
        await send({"t": "monitor", "id": int(a[0])})
    elif c == "input":
        k = a[0]
        if k == "move":
            await send({"t": "input", "kind": "move", "x": int(a[1]), "y": int(a[2])})
        elif k == "click":
            for down in (True, False):
                await send({"t": "input", "kind": "button", "x": int(a[1]), "y": int(a[2]),
                            "button": a[3] if len(a) > 3 else "left", "down": down})
        elif k == "wheel":
            await send({"t": "input", "kind": "wheel", "x": int(a[1]), "y": int(a[2]),
                        "dy": int(a[3]), "dx": int(a[4]) if len(a) > 4 else 0})
        elif k == "key":
            for down in (True, False):
                await send({"t": "input", "kind": "key", "code": a[1], "down": down})
        else:
            err("! input move x y | click x y [button] | wheel x y dy [dx] | key code")
    elif c == "sendfile":
        asyncio.ensure_future(send_file(a[0]))
    elif c == "cancel":
        for i in [i for i, r in tx.items() if r is None]:
            tx[i] = "cancel"
        for i in list(rx):
            f, path, _, _ = rx.pop(i)
            f.close()
            os.remove(path)
            await send({"t": "file_end", "id": i, "ok": False, "reason": "cancelled"})
    elif c == "fs":
        op, _, args = rest.partition(" ")
        if op in ("open", "close"):
            await send({"t": "fs_" + op})
        else:
            rid[0] += 1
            req = {"t": "fs_req", "rid": rid[0], "op": op}
            req.update(json.loads(args) if args.strip() else {})
            await send(req)
    elif c == "pull":
        rid[0] += 1
        await send({"t": "fs_pull", "rid": rid[0], "path": rest})
    elif c == "link":
        await send({"t": "link", "state": a[0]})
    elif c == "send":
        await send(json.loads(rest))
    elif c == "drop":
        if ws is not None:
            ws.transport.abort()
    elif c == "bye":
        SESS.pop(tok, None)
        if await send({"t": "bye", "reason": a[0] if a else "ended"}):
            await ws.close()
    elif c == "sleep":
        await asyncio.sleep(float(a[0]))
    elif c == "wait":
        limit = asyncio.get_running_loop().time() + (float(a[1]) if len(a) > 1 else 30)
        while True:
            for n in range(pos, len(seen)):
                if isinstance(seen[n], dict) and seen[n].get("t") == a[0]:
                    return n + 1
            pos = len(seen)
            news.clear()
            left = limit - asyncio.get_running_loop().time()
            try:
                await asyncio.wait_for(news.wait(), max(left, 0))
            except asyncio.TimeoutError:
                raise TimeoutError("timed out")
    elif c == "status":
        err("# connected=%s token=%s sessions=%s pending=%s video=%d cursor=%d rx=%s tx=%s" % (
            ws is not None, tok, SESS, pending, counts["video"], counts["cursor"], list(rx), tx))
    elif c == "quit":
        raise Quit(0)
    else:
        err("! unknown command: " + c)
    return pos


async def run_lines(lines, stop_on_error):
    pos = 0
    for line in lines:
        try:
            pos = await command(line, pos)
        except (TimeoutError, ValueError, IndexError, OSError, KeyError) as e:
            err("! %s: %s" % (line.strip(), e))
            if stop_on_error:
                raise Quit(1)


def stdin_reader(loop, q):
    for line in sys.stdin:
        loop.call_soon_threadsafe(q.put_nowait, line)


async def console(q):
    pos = 0
    while True:
        line = await q.get()
        try:
            pos = await command(line, pos)
        except (TimeoutError, ValueError, IndexError, OSError, KeyError) as e:
            err("! %s" % e)


async def main():
    global news
    news = asyncio.Event()
    loop = asyncio.get_running_loop()
    done = loop.create_future()

    def finish(task):
        if not task.cancelled() and isinstance(task.exception(), Quit) and not done.done():
            done.set_result(task.exception().args[0])

    async with websockets.serve(handler, A.host, A.port, ping_interval=None, max_size=None):
        err("# relay stand-in listening on ws://%s:%d%s" % (A.host, A.port, A.path))
        asyncio.ensure_future(heartbeat())
        lines = list(A.c)
        if A.script:
            with open(A.script, encoding="utf-8") as f:
                lines += f.read().splitlines()
        if lines:
            asyncio.ensure_future(run_lines(lines, True)).add_done_callback(finish)
        if not A.no_stdin:
            q = asyncio.Queue()
            threading.Thread(target=stdin_reader, args=(loop, q), daemon=True).start()
            asyncio.ensure_future(console(q)).add_done_callback(finish)
        code = await done
    if video is not None:
        video.close()
    err("# video frames %d, cursor shapes %d" % (counts["video"], counts["cursor"]))
    return code


if __name__ == "__main__":
    p = argparse.ArgumentParser(description="Relay server stand-in for RemoteAgent.")
    p.add_argument("--host", default="127.0.0.1")
    p.add_argument("--port", type=int, default=8765)
    p.add_argument("--path", default="/agent")
    p.add_argument("--techs", default="1:김상담", help='"id:name,..." ("" for none)')
    p.add_argument("--on-request", default="accept",
                   choices=["accept", "wait", "declined", "timeout", "unavailable", "rate_limited"])
    p.add_argument("--accept-delay", type=float, default=0)
    p.add_argument("--hb", type=float, default=10, help="heartbeat seconds (0: none)")
    p.add_argument("--video", default="relay-video.h264")
    p.add_argument("--files", default="relay-files")
    p.add_argument("--cursor", help="file for the last cursor shape PNG")
    p.add_argument("--script", help="file of commands, run once the server listens")
    p.add_argument("-c", action="append", default=[], help="a command (repeatable, before --script)")
    p.add_argument("--no-stdin", action="store_true")
    A = p.parse_args()
    TECHS = parse_techs(A.techs)
    sys.exit(asyncio.run(main()) or 0)
