// Runs Viewer3D's page from the build output in headless Chromium, served under the web view's host
// name, and hands it what Bridge posts through a stand-in for the web view's message event.
import { test } from 'node:test';
import assert from 'node:assert/strict';
import { readFile } from 'node:fs/promises';
import { chromium } from 'playwright-core';

const folder = new URL('../../RevitControls/bin/Debug/net8.0-windows/viewer/', import.meta.url);
// A unit square in the XY plane, as two triangles' corners.
const square = x => [x, 0, 0, x + 1, 0, 0, x + 1, 1, 0, x, 0, 0, x + 1, 1, 0, x, 1, 0];

test('the page draws the model, marks the highlight, ghosts the rest and flies to it', async () => {
  const browser = await chromium.launch({ executablePath: '/usr/bin/chromium', args: ['--enable-unsafe-swiftshader'] });
  try {
    const page = await browser.newPage({ viewport: { width: 200, height: 200 } });
    const errors = [];
    page.on('pageerror', e => errors.push(e.message));
    await page.route('https://revitcontrols.example/**', async route => route.fulfill({
      body: await readFile(new URL(new URL(route.request().url()).pathname.slice(1), folder)),
      contentType: route.request().url().endsWith('.html') ? 'text/html' : 'text/javascript',
    }));
    await page.addInitScript(() => { window.chrome = { webview: new EventTarget() }; });
    await page.goto('https://revitcontrols.example/Viewer3D.html');
    const post = message => page.evaluate(data => chrome.webview.dispatchEvent(new MessageEvent('message', { data })), message);
    // Counts the drawn grey and the highlight's orange pixels of a screenshot.
    const pixels = async () => {
      await page.waitForTimeout(300);
      return page.evaluate(async png => {
        const image = new Image();
        image.src = `data:image/png;base64,${png}`;
        await image.decode();
        const canvas = new OffscreenCanvas(image.width, image.height).getContext('2d');
        canvas.drawImage(image, 0, 0);
        const d = canvas.getImageData(0, 0, image.width, image.height).data;
        const count = { grey: 0, orange: 0 };
        for (let i = 0; i < d.length; i += 4) {
          if (d[i] > 200 && d[i + 2] < 80) count.orange++;
          else if (d[i] < 200 && Math.abs(d[i] - d[i + 2]) < 8) count.grey++;
        }
        return count;
      }, (await page.screenshot({ clip: { x: 0, y: 40, width: 200, height: 160 } })).toString('base64'));
    };

    await post({ view: '{3D}', toolbar: true, model: { 101: square(0), 202: square(3) } });
    assert.equal(await page.textContent('#name'), '{3D}');
    const plain = await pixels();
    assert.ok(plain.grey > 500 && plain.orange === 0, JSON.stringify(plain));

    await post({ highlight: ['101'], fly: false });
    const marked = await pixels();
    assert.ok(marked.orange > 200 && marked.grey < plain.grey / 10, JSON.stringify(marked));

    await post({ highlight: ['101'], fly: true });
    assert.ok((await pixels()).orange > marked.orange * 2);

    await page.click('#home');
    assert.ok(Math.abs((await pixels()).orange - marked.orange) < marked.orange / 10);

    await post({ highlight: [], fly: true });
    assert.equal((await pixels()).orange, 0);

    await post({ view: 'Other', toolbar: false, model: {} });
    assert.ok(!(await page.isVisible('#bar')));
    assert.deepEqual(errors, []);
  } finally {
    await browser.close();
  }
});
