// Stand-in launcher for the Amazon S3 service: runs s3rver (the npm registry's S3 server, objects kept in a folder,
// requests checked against its credentials S3RVER / S3RVER) on 127.0.0.1 with one bucket made at start. The AWS SDK
// for .NET uploads with signed chunks (aws-chunked); s3rver stores a body as it comes, so the chunks are joined
// here before s3rver sees the upload.
// Run: NODE_PATH="$(npm root -g)" node s3rver.js <folder> <port> <bucket>
'use strict';

const S3rver = require('s3rver');

const [directory, port, bucket] = process.argv.slice(2);

/** Joins the data of an aws-chunked body: "<hex size>;chunk-signature=...\r\n<data>\r\n", up to the chunk of size 0. */
function joinChunks(body) {
  const parts = [];
  for (let position = 0; position < body.length; ) {
    const lineEnd = body.indexOf('\r\n', position);
    const size = parseInt(body.toString('latin1', position, lineEnd).split(';')[0], 16);
    if (!(size > 0)) break;
    parts.push(body.subarray(lineEnd + 2, lineEnd + 2 + size));
    position = lineEnd + 2 + size + 2;
  }
  return Buffer.concat(parts);
}

const server = new S3rver({
  address: '127.0.0.1',
  port: Number(port || 4568),
  directory,
  silent: true,
  configureBuckets: bucket ? [{ name: bucket }] : [],
});

server.middleware.unshift(async (ctx, next) => {
  if (ctx.method === 'PUT' && (ctx.get('x-amz-content-sha256') || '').startsWith('STREAMING-')) {
    const chunks = [];
    for await (const chunk of ctx.req) chunks.push(chunk);
    ctx.req = joinChunks(Buffer.concat(chunks));
  }
  await next();
});

server.run().then(address => console.log(address.port));
