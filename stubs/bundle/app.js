// Stand-in for the Garmerio Home app: prints a line every second.
setInterval(() => console.log(`Garmerio Home is running ${new Date().toISOString()}`), 1000);
