"""Small replacement of the back-office portal server used by GetBoProject.

It stands in for https://api.project-portal.example and serves the data
of stubs/portal.json (read from this file's folder).

Usage: python3 stubs/portal.py [PORT]   (default 8765; 0 picks a free port)
"""
import json
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

HERE = os.path.dirname(os.path.abspath(__file__))
with open(os.path.join(HERE, 'portal.json'), encoding='utf-8') as f:
    DATA = json.load(f)


def installations(project):
    return [i for c in project['configurations'] for i in c['installations']]


def find_installation(inst_id, key):
    for user in DATA['users']:
        for project in user['projects']:
            for inst in installations(project):
                if str(inst['id']) == inst_id and inst['key'] == key:
                    return inst
    return None


class Handler(BaseHTTPRequestHandler):
    def log_message(self, *args):
        pass

    def send(self, status, payload):
        body = json.dumps(payload).encode('utf-8')
        self.send_response(status)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Connection', 'close')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        if urlparse(self.path).path != '/login':
            return self.send(404, {'message': 'Not found'})
        length = int(self.headers.get('Content-Length') or 0)
        fields = parse_qs(self.rfile.read(length).decode('utf-8'))
        mail = fields.get('mail', [None])[0]
        password = fields.get('password', [None])[0]
        for user in DATA['users']:
            if mail and password and (mail, password) == (
                    user['mail'], user['password']):
                token = {'access_token': user['token']}
                return self.send(200, {'data': token})
        self.send(401, {'message': 'Invalid mail or password'})

    def do_GET(self):
        p = urlparse(self.path).path.strip('/').split('/')
        if p == ['user', 'me', 'projects']:
            user = self.user()
            if user:
                self.send(200, {'data': [
                    {'id': pr['id'], 'name': pr['name'],
                     'installationCount': len(installations(pr))}
                    for pr in user['projects']]})
        elif p[0] == 'project' and p[2:] == ['applicationconfigs']:
            user = self.user()
            if user:
                self.configs(user, p[1])
        elif len(p) in (4, 6) and p[0] == 'install':
            inst = find_installation(p[1], p[2])
            if inst is None:
                self.send(404, {'message': 'Unknown installation'})
            elif p[3:] == ['apps']:
                self.send(200, {'data': [{'id': a['id'], 'name': a['name']}
                                         for a in inst['apps']]})
            elif p[3] == 'app' and p[5:] == ['config']:
                apps = [a for a in inst['apps'] if str(a['id']) == p[4]]
                if apps:
                    self.send(200, apps[0]['config'])
                else:
                    self.send(404, {'message': 'Unknown app'})
            else:
                self.send(404, {'message': 'Not found'})
        else:
            self.send(404, {'message': 'Not found'})

    def user(self):
        token = self.headers.get('Authorization')
        for user in DATA['users']:
            if token and token == user['token']:
                return user
        self.send(401, {'message': 'Unauthorized'})
        return None

    def configs(self, user, project_id):
        for project in user['projects']:
            if str(project['id']) == project_id:
                return self.send(200, {'data': [
                    {'name': c['name'], 'Installations': [
                        {'id': i['id'], 'key': i['key'], 'name': i['name']}
                        for i in c['installations']]}
                    for c in project['configurations']]})
        self.send(404, {'message': 'Unknown project'})


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    server = ThreadingHTTPServer(('127.0.0.1', port), Handler)
    print('portal listening on http://127.0.0.1:%d' % server.server_port,
          flush=True)
    server.serve_forever()
