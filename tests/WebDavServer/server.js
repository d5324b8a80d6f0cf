// WebDAV server for the WebDAV data source tests: one user with basic authentication, files kept in memory.
// Usage: node server.js <port> <user> <password>; listens on 127.0.0.1.
const webdav = require('webdav-server').v2;

const [port, user, password] = process.argv.slice(2);
const users = new webdav.SimpleUserManager();
const account = users.addUser(user, password, false);
const privileges = new webdav.SimplePathPrivilegeManager();
privileges.setRights(account, '/', ['all']);

const server = new webdav.WebDAVServer({
    hostname: '127.0.0.1',
    port: Number(port),
    httpAuthentication: new webdav.HTTPBasicAuthentication(users, 'WebDAV'),
    privilegeManager: privileges
});
server.start(() => console.log('WebDAV server on 127.0.0.1:' + port));
