#!/usr/bin/env python3
"""Stand-in for the update server and the game server, on 127.0.0.1.

Update server: publishes a client folder the way the installer and the launcher read it and serves
it under http://127.0.0.1:PORT/updates/: manifest.json {version, files:[{path,size,sha256}]} for
every file under the folder's Data/ (paths relative to Data/), version.txt, data.zip (Data/...),
pc-core.zip (the folder's other files under SylaRix-PC/) and files/<path> for single downloads.
The version is computed from the content, so editing a file and starting again publishes a new one.
Where the client folder does not exist, a sample one is made first from the built programs.

Game server: accepts and closes TCP connections on 127.0.0.1:63000, the port the launcher probes.

    python3 stubs/update_server.py [--client DIR] [--port 8080] [--game-port 63000]
"""
import argparse, hashlib, http.server, io, json, os, shutil, socket, threading, urllib.parse, zipfile

HERE = os.path.dirname(os.path.abspath(__file__))
ROOT = os.path.dirname(HERE)


def make_sample(client):
    """A sample client: the game client stand-in, the built launcher, Local/Por and 1000+ data files."""
    game = os.path.join(HERE, 'GameClient', 'bin', 'Debug', 'net48', 'Main.exe')
    launcher = os.path.join(ROOT, 'RaldeBex', 'bin', 'Debug', 'net48', 'RaldeBex.exe')
    for built in (game, launcher):
        if not os.path.exists(built): raise SystemExit('build first (see README): ' + built + ' is missing')
    for target, source in (('Main.exe', game), ('Data/SylaRixClient/Main.exe', game), ('Data/SylaRixClient/RaldeBex.exe', launcher),
                           ('launcher-assets/SylaRix-Loading.png', os.path.join(ROOT, 'SylaRixInstaller', 'src', 'SylaRixArt.png'))):
        os.makedirs(os.path.dirname(os.path.join(client, target)), exist_ok=True)
        shutil.copyfile(source, os.path.join(client, target))
    os.makedirs(os.path.join(client, 'Data', 'Local', 'Por'))
    with open(os.path.join(client, 'Data', 'Local', 'Por', 'Text_Por.txt'), 'w') as f: f.write('Texto de exemplo do cliente.\n')
    for i in range(1000):
        folder = os.path.join(client, 'Data', 'World%d' % (i // 100 + 1))
        os.makedirs(folder, exist_ok=True)
        with open(os.path.join(folder, 'Object%03d.bmd' % i), 'w') as f: f.write('sample data file %d\n' % i)


def walk(folder):
    """Relative paths with '/' of every file under folder, sorted."""
    found = []
    for base, _, names in os.walk(folder):
        for name in names: found.append(os.path.relpath(os.path.join(base, name), folder).replace(os.sep, '/'))
    return sorted(found)


def publish(client):
    """Builds every published document in memory: {url path under /updates/: bytes}."""
    data = os.path.join(client, 'Data')
    files, docs = [], {}
    for rel in walk(data):
        with open(os.path.join(data, rel), 'rb') as f: content = docs['files/' + rel] = f.read()
        files.append({'path': rel, 'size': len(content), 'sha256': hashlib.sha256(content).hexdigest()})
    core = [rel for rel in walk(client) if not rel.startswith('Data/')]
    digest = hashlib.sha256()
    for rel in core:
        with open(os.path.join(client, rel), 'rb') as f: digest.update(rel.encode() + b'\0' + hashlib.sha256(f.read()).digest())
    digest.update(json.dumps(files).encode())
    version = digest.hexdigest()[:12]
    docs.update({'manifest.json': json.dumps({'version': version, 'files': files}).encode(), 'version.txt': version.encode()})
    for name, prefix, root, rels in (('data.zip', 'Data/', data, [f['path'] for f in files]), ('pc-core.zip', 'SylaRix-PC/', client, core)):
        buffer = io.BytesIO()
        with zipfile.ZipFile(buffer, 'w', zipfile.ZIP_DEFLATED) as z:
            for rel in rels: z.write(os.path.join(root, rel), prefix + rel)
        docs[name] = buffer.getvalue()
    return version, docs


def serve_game(port):
    with socket.create_server(('127.0.0.1', port)) as server:
        while True:
            connection, _ = server.accept()
            connection.close()


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument('--client', default=os.path.join(HERE, 'client'), help='client folder to publish (made when absent)')
    parser.add_argument('--port', type=int, default=8080)
    parser.add_argument('--game-port', type=int, default=63000)
    args = parser.parse_args()
    if not os.path.isdir(args.client): make_sample(args.client)
    version, docs = publish(args.client)

    class Handler(http.server.BaseHTTPRequestHandler):
        def do_GET(self):
            path = urllib.parse.unquote(urllib.parse.urlsplit(self.path).path)
            body = docs.get(path[len('/updates/'):]) if path.startswith('/updates/') else None
            if body is None: return self.send_error(404)
            self.send_response(200)
            self.send_header('Content-Length', str(len(body)))
            self.end_headers()
            self.wfile.write(body)

        def log_message(self, format, *args): pass

    threading.Thread(target=serve_game, args=(args.game_port,), daemon=True).start()
    server = http.server.ThreadingHTTPServer(('127.0.0.1', args.port), Handler)
    print('version %s of %s at http://127.0.0.1:%d/updates (game server on 127.0.0.1:%d)' % (version, args.client, args.port, args.game_port), flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
