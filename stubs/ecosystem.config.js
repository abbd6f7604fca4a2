// Stand-in for the Garmerio Home app's pm2 ecosystem file: one app, its output in logs/Garmerio-Home.log.
const path = require('path');

module.exports = {
  apps: [{
    name: 'Garmerio-Home',
    script: path.join(__dirname, 'bundle', 'app.js'),
    out_file: path.join(__dirname, 'logs', 'Garmerio-Home.log'),
    error_file: path.join(__dirname, 'logs', 'Garmerio-Home-error.log')
  }]
};
