// Browser tests of the PrivoTra.Web runtime on the example pages of the demo site, which must
// already run (bash site.sh start): MenuBox, a ContextMenuBox and a MenuBox in an UpdatePanel,
// WebTools.Trace.
import { test, before, after, beforeEach } from 'node:test';
import assert from 'node:assert/strict';
import { base, launch } from './common.mjs';

let browser, page, errors;

before(async () => {
    browser = await launch();
});

after(() => browser.close());

beforeEach(async () => {
    page = await browser.newPage();
    errors = [];
    page.on('pageerror', e => errors.push(e.message));
});

// A cell of the menu bar of the MenuBox with the given ID.
const barItem = (id, text) => page.locator(`#${id} .go_menubar td`, { hasText: text });
// A row of the open popup menus.
const menuItem = text => page.locator('.go_menu tr', { hasText: text });

test('MenuBox items run script, raise Command by callback and navigate', async () => {
    await page.goto(base + '/examples/MenuBox.aspx');
    await barItem('Menu', 'Script').click();
    await menuItem('Say hello').click();
    assert.equal(await page.textContent('#ScriptOut'), 'Hello from script');
    assert.equal(await page.locator('.go_menu').count(), 0);

    await barItem('Menu', 'Command').click();
    await menuItem('Command A').click();
    await page.waitForFunction(() => document.getElementById('Result').textContent != '');
    assert.equal(await page.textContent('#Result'), 'The server received Command cmdA (`~<1>).');

    // Items from the site map navigate.
    await barItem('SiteMenu', 'Planners').click();
    await Promise.all([page.waitForURL(/\/xml\/default\.aspx$/), menuItem('XML planner').click()]);
    page.removeAllListeners('pageerror'); // the planner page is not under test here
    assert.deepEqual(errors, []);
});

test('callback shows the progress indicator until the answer comes', async () => {
    await page.goto(base + '/examples/MenuBox.aspx');
    await page.evaluate(() => {
        MenuObj.progressCode = '<b id="progress">wait</b>';
        MenuObj.progressTimeout = 0;
        new MutationObserver(() => { if (document.getElementById('progress')) window.progressSeen = true; })
            .observe(document.body, { childList: true });
    });
    await barItem('Menu', 'Command').click();
    await menuItem('Command B').click();
    await page.waitForFunction(() => document.getElementById('Result').textContent != '');
    assert.equal(await page.evaluate(() => window.progressSeen), true);
    assert.equal(await page.locator('#progress').count(), 0);
    assert.deepEqual(errors, []);
});

test('ContextMenuBox and MenuBox in an UpdatePanel work by partial postbacks, also after a partial update', async () => {
    await page.goto(base + '/examples/UpdatePanel.aspx');
    const target = await page.locator('#Target').boundingBox();
    await page.mouse.click(target.x + 30, target.y + 10, { button: 'right' });
    const menu = await page.locator('.go_menu').boundingBox();
    assert.ok(Math.abs(menu.x - target.x - 30) < 2 && Math.abs(menu.y - target.y - 10) < 2, 'the menu is at the pointer');
    await menuItem('Context command').click();
    await page.waitForFunction(() => /context/.test(document.getElementById('Result').textContent));
    assert.match(await page.textContent('#Updated'), /^Partial update/);

    const updated = await page.textContent('#Updated');
    await page.click('#Refresh');
    await page.waitForFunction(t => document.getElementById('Updated').textContent != t, updated);
    await barItem('PanelBar', 'Bar command').click();
    await page.waitForFunction(() => /bar \(2\)/.test(document.getElementById('Result').textContent));

    // The menu is linked to the replaced Target (LinkedControlID).
    await page.click('#Target', { button: 'right' });
    await menuItem('Script').click();
    assert.equal(await page.textContent('#Target'), 'Script ran');
    assert.match(await page.textContent('#Updated'), /^Partial update/);

    // A click elsewhere closes the menu; MenuActivate can cancel it.
    await page.click('#Target', { button: 'right' });
    await page.mouse.click(600, 300);
    assert.equal(await page.locator('.go_menu').count(), 0);
    await page.evaluate(() => { PanelMenuObj.MenuActivate = args => { args.Cancel = true; }; });
    await page.click('#Target', { button: 'right' });
    assert.equal(await page.locator('.go_menu').count(), 0);
    assert.deepEqual(errors, []);
});

test('WebTools.Trace output shows in the trace box, after a callback too', async () => {
    await page.goto(base + '/examples/Trace.aspx');
    assert.match(await page.textContent('#go_TraceBox'), /Page_Load:\s+postback=False/);
    await barItem('Menu', 'Trace on the server').click();
    await page.waitForFunction(() => /Command/.test(document.getElementById('go_TraceBox').textContent));
    // The argument, a path, keeps its backslash.
    assert.match(await page.textContent('#go_TraceBox'), /callback=True\s+Command\s+"trace"\s+<C:\\temp>/);
    assert.deepEqual(errors, []);
});
