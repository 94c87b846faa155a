// Browser tests of what a user does on both planner pages (the site must already run: bash site.sh start).
// Each action is done with the mouse as a user does it; the test then checks what the server
// stored (database row or XML file) and what the page shows after the callback.
import { test, before, after } from 'node:test';
import assert from 'node:assert/strict';
import { copyFileSync, readFileSync } from 'node:fs';
import { base, launch, psql } from './common.mjs';

const appData = new URL('../../WebSchedulerDemo/src/App_Data/', import.meta.url);
const xmlFile = new URL('ProjectsPlanner.xml', appData);
const paths = { db: '/db/Default.aspx', xml: '/xml/default.aspx' };
const kinds = ['db', 'xml'];
let browser, page;

before(async () => {
    browser = await launch();
    page = await browser.newPage({ viewport: { width: 1200, height: 700 } });
    copyFileSync(new URL('DefaultsProjectsPlanner.xml', appData), xmlFile);
});

after(() => browser.close());

// Projects and items as stored by the page of the given kind; missing values are ''.
function store(kind, file = xmlFile) {
    if (kind == 'db') {
        const q = s => psql(s, '\t').split('\n').filter(Boolean).map(l => l.split('\t'));
        return {
            projects: q('SELECT "Project_ID", "Parent_ID", "Name", "Color", "Expanded" FROM "Projects" ORDER BY 1')
                .map(([id, parent, name, color, exp]) => ({ id, parent, name, color, expanded: exp == 't' })),
            items: q('SELECT "PlanItem_ID", "Project_ID", "Name", "DateBegin", "DateEnd", "Color", "Busy", "Important" FROM "PlanItem" ORDER BY 1')
                .map(([id, project, name, begin, end, color, busy, imp]) => ({ id, project, name, begin, end, color, busy: busy == 't', important: imp == 't' })),
        };
    }
    const xml = readFileSync(file, 'utf8');
    const all = t => xml.match(new RegExp(`<${t}>[\\s\\S]*?</${t}>`, 'g')) || [];
    const f = (b, n) => (new RegExp(`<${n}>([^<]*)</${n}>`).exec(b) || [])[1] || '';
    return {
        projects: all('Projects').map(b => ({ id: f(b, 'Project_ID'), parent: f(b, 'Parent_ID'), name: f(b, 'Name'), color: f(b, 'Color'),
            expanded: f(b, 'Expanded') == 'true' })),
        items: all('PlanItem').map(b => ({ id: f(b, 'PlanItem_ID'), project: f(b, 'Project_ID'), name: f(b, 'Name'),
            begin: f(b, 'DateBegin').replace('T', ' '), end: f(b, 'DateEnd').replace('T', ' '), color: f(b, 'Color'),
            busy: f(b, 'Busy') == 'true', important: f(b, 'Important') == 'true' })),
    };
}
const project = (kind, id) => store(kind).projects.find(p => p.id == id);
const item = (kind, id) => store(kind).items.find(i => i.id == id);
const name = (kind, id) => project(kind, id).name;
const lastId = list => String(Math.max(...list.map(x => +x.id)));

const exact = s => new RegExp('^' + s.replace(/[.*+?^${}()|[\]\\]/g, '\\$&') + '$');
// A project's text in the resource list, and an item's box (its text follows the images and "| ").
const row = name => page.locator('#Sch span').filter({ hasText: exact(name) });
const box = name => page.locator('#Sch div[title]').filter({ hasText: new RegExp('(^|\\| )' + exact(name).source.slice(1)) });
const bg = async loc => loc.evaluate(e => getComputedStyle(e).backgroundColor);
const rgb = hex => `rgb(${[1, 3, 5].map(i => parseInt(hex.substr(i, 2), 16)).join(', ')})`;
// 'yyyy-mm-dd hh:mm:ss' moved by some days.
const days = (s, n) => new Date(Date.parse(s.replace(' ', 'T') + 'Z') + n * 864e5).toISOString().slice(0, 19).replace('T', ' ');

// Opens a planner page and counts its redraws after callbacks (Loaded(true)).
async function open(kind) {
    await page.goto(base + paths[kind]);
    await page.evaluate(() => {
        const loaded = SchObj.Loaded;
        window.refreshes = 0;
        SchObj.Loaded = function (r) { loaded.call(this, r); window.refreshes++; };
    });
}

// Does the action and waits until the server's answer has been drawn.
async function callback(action) {
    const n = await page.evaluate(() => refreshes);
    await action();
    await page.waitForFunction(n => refreshes > n, n);
}

// Right-clicks the target and chooses the menu path, e.g. 'Colour', 'Blue'.
async function menu(target, options, ...path) {
    await target.click({ button: 'right', ...options });
    for (const text of path.slice(0, -1)) await page.locator('.go_menu td').filter({ hasText: exact(text) }).hover();
    await page.locator('.go_menu td').filter({ hasText: exact(path.at(-1)) }).click();
}

async function drag(from, dx, dy) {
    await page.mouse.move(from.x, from.y);
    await page.mouse.down();
    await page.mouse.move(from.x + dx, from.y + dy, { steps: 5 });
    await page.mouse.up();
}
const center = async loc => { const b = await loc.boundingBox(); return { x: b.x + b.width / 2, y: b.y + b.height / 2 }; };

// A point in the grid: the middle of a display column on a project's line (the demo pages have
// ResourcesWidth 300px, a 4px splitter and 24px cells; the grid is not scrolled).
async function cell(name, col) {
    return { x: (await sch().boundingBox()).x + 304 + 24 * col + 12, y: (await center(row(name))).y };
}
// The box under a point: its background and its images.
const boxAt = pt => page.evaluate(({ x, y }) => {
    const e = document.elementFromPoint(x, y).closest('div[title]');
    return e && { bg: getComputedStyle(e).backgroundColor, text: e.textContent, images: [...e.querySelectorAll('img')].map(i => i.src.split('/').pop()) };
}, pt);
const firstDay = () => page.evaluate(() => SchObj.firstDateTime);
const sch = () => page.locator('#Sch');
// Click options for a page point on the scheduler.
const at = async pt => { const b = await sch().boundingBox(); return { position: { x: pt.x - b.x, y: pt.y - b.y } }; };

test('each planner page draws the stored tree, items, sum bars, time lines and paging buttons', async () => {
    for (const kind of kinds) {
        await open(kind);
        const { projects, items } = store(kind), byId = Object.fromEntries(projects.map(p => [p.id, p]));
        const shown = p => !p.parent || byId[p.parent].expanded && shown(byId[p.parent]);
        const count = {};
        for (const p of projects) count[p.name] = (count[p.name] || 0) + (shown(p) ? 1 : 0);
        for (const name in count) assert.equal(await row(name).count(), count[name], `${kind}: project ${name}`);

        const [first, last] = await page.evaluate(() => [SchObj.firstDateTime, SchObj.lastDateTime]
            .map(d => new Date(d).toISOString().slice(0, 19).replace('T', ' ')));
        const inView = items.filter(i => shown(byId[i.project]) && i.begin < last && i.end > first && +i.id <= 10);
        assert.ok(inView.length > 0);
        for (const i of inView) {
            const b = box(i.name);
            assert.equal(await b.count(), 1, `${kind}: item ${i.name}`);
            assert.match(await b.getAttribute('title'), /\.\.\./);
            assert.equal(await bg(b), i.color ? rgb(i.color) : 'rgb(255, 255, 255)', `${kind}: colour of ${i.name}`);
            assert.equal(await b.locator('img[src*="busy"]').count(), i.busy ? 1 : 0);
            assert.equal(await b.locator('img[src*="important"]').count(), i.important ? 1 : 0);
        }
        const sums = box('Sum items');
        assert.ok(await sums.count() >= projects.filter(p => !p.parent && items.some(i => byId[i.project].parent == p.id)).length);
        assert.equal(await bg(sums.first()), 'rgb(255, 255, 0)');
        assert.match(await sch().innerText(), new RegExp(`${first.slice(0, 4)} June[\\s\\S]*\\b2\\b\\s+3\\s+4\\b`));
        assert.equal(await page.locator('#Sch a[href*="PressPreviousPage"] img, #Sch a[href*="PressNextPage"] img').count(), 2);
    }
});

test('expanding or collapsing a project shows or hides its sub-projects and stores the state', async () => {
    for (const kind of kinds) {
        await open(kind);
        const before = project(kind, 7);
        await callback(() => row(name(kind, 7)).locator('xpath=..').locator('img').click());
        const stored = project(kind, 7);
        assert.equal(stored.expanded, !before.expanded, kind);
        assert.equal(stored.color, before.color, `${kind}: the colour is kept`);
        assert.equal(await row(name(kind, 8)).count(), stored.expanded ? 1 : 0);
    }
});

test('dragging an item or its end edge moves it and stores the new dates and project', async () => {
    for (const kind of kinds) {
        await open(kind);
        const { projects, items } = store(kind), review = items.find(i => i.id == 2), byId = Object.fromEntries(projects.map(p => [p.id, p]));
        const x0 = (await box(review.name).boundingBox()).x;
        // To the next day, on a shown sub-project where nothing lies then (items may not overlap).
        const to = projects.find(p => p.parent && p.id != review.project && byId[p.parent].expanded &&
            !items.some(i => i.project == p.id && i.begin < days(review.end, 1) && days(review.begin, 1) < i.end));
        const from = await center(box(review.name)), toY = (await center(row(to.name))).y;
        await callback(() => drag(from, 24, toY - from.y));
        assert.deepEqual(item(kind, 2), { ...review, project: to.id, begin: days(review.begin, 1), end: days(review.end, 1) }, kind);
        assert.equal((await box(review.name).boundingBox()).x, x0 + 24);
        const back = await center(box(review.name)), backY = (await center(row(project(kind, review.project).name))).y;
        await callback(() => drag(back, -24, backY - back.y));
        assert.deepEqual(item(kind, 2), review, `${kind}: moved back`);

        // The end edge snaps to a day boundary.
        const b = await box(review.name).boundingBox(), edge = { x: b.x + b.width - 2, y: b.y + b.height / 2 };
        await callback(() => drag(edge, 24, 0));
        const end = item(kind, 2).end;
        assert.ok(end > review.end && end.endsWith('00:00:00'), `${kind}: end ${end}`);
        const right = await box(review.name).boundingBox(), left = (await sch().boundingBox()).x + 304;
        assert.equal(Math.round(right.x + right.width - left) % 24, 0);
        await callback(() => drag({ x: edge.x + 24, y: edge.y }, -24, 0));
        assert.equal(item(kind, 2).end, days(end, -1));
    }
});

test('the project menu sets the colour, adds and deletes projects, refuses to delete a parent, opens the form', async () => {
    for (const kind of kinds) {
        await open(kind);
        const color = project(kind, 6).color == '#C0C0FF' ? ['Green', '#C0FFC0'] : ['Blue', '#C0C0FF'];
        await callback(() => menu(row(name(kind, 6)), {}, 'Colour', color[0]));
        assert.equal(project(kind, 6).color, color[1], kind);
        assert.equal(await bg(row(name(kind, 6)).locator('xpath=../..')), rgb(color[1]));

        const count = await row('New project').count();
        await callback(() => menu(row(name(kind, 6)), {}, 'Add sub-project'));
        const added = project(kind, lastId(store(kind).projects));
        assert.deepEqual([added.parent, added.name], ['6', 'New project']);
        assert.equal(await row('New project').count(), count + 1);
        await callback(() => menu(row('New project').last(), {}, 'Delete project'));
        assert.equal(project(kind, added.id), undefined);
        assert.equal(await row('New project').count(), count);

        await callback(() => menu(row(name(kind, 4)), {}, 'Add project'));
        const root = project(kind, lastId(store(kind).projects));
        assert.deepEqual([root.parent, root.name], ['', 'New project']);
        await callback(() => menu(row('New project').last(), {}, 'Delete project'));
        assert.equal(project(kind, root.id), undefined);

        await callback(() => menu(row(name(kind, 4)), {}, 'Delete project'));
        assert.notEqual(await page.locator('#ErrorLabel').innerText(), '', `${kind}: refused with a message`);
        assert.ok(project(kind, 4));
        assert.equal(await row(name(kind, 4)).count(), 1);

        await Promise.all([page.waitForURL(/Project\.aspx\?id=6$/), menu(row(name(kind, 6)), {}, 'Edit project...')]);
    }
});

test('the item menu sets the colour, toggles important and busy, opens the form and deletes the item', async () => {
    for (const kind of kinds) {
        await open(kind);
        const pt = await cell(name(kind, 6), 31);
        await callback(async () => menu(sch(), await at(pt), 'Add item of 1 day'));
        const id = lastId(store(kind).items);
        await callback(async () => menu(sch(), await at(pt), 'Colour', 'Blue'));
        assert.equal(item(kind, id).color, '#C0C0FF', kind);
        assert.equal((await boxAt(pt)).bg, rgb('#C0C0FF'));
        await callback(async () => menu(sch(), await at(pt), 'Important on/off'));
        assert.equal(item(kind, id).important, true);
        assert.deepEqual((await boxAt(pt)).images, ['important.gif']);
        await callback(async () => menu(sch(), await at(pt), 'Busy on/off'));
        assert.equal(item(kind, id).busy, true);
        assert.deepEqual((await boxAt(pt)).images, ['important.gif', 'busy.gif']);
        await Promise.all([page.waitForURL(new RegExp(`PlanItem\\.aspx\\?id=${id}$`)), menu(sch(), await at(pt), 'Edit item...')]);
        await open(kind);
        await callback(async () => menu(sch(), await at(pt), 'Delete item'));
        assert.equal(item(kind, id), undefined);
        assert.equal(await boxAt(pt), null);
    }
});

test('the grid menu adds an item of N days at the clicked time and project, or opens the new-item form there', async () => {
    for (const kind of kinds) {
        await open(kind);
        const pt = await cell(name(kind, 5), 30), day = new Date(await firstDay() + 30 * 864e5).toISOString().slice(0, 19).replace('T', ' ');
        await Promise.all([page.waitForURL(new RegExp(`PlanItem\\.aspx\\?dt=${Date.parse(day.replace(' ', 'T') + 'Z')}&row=5$`)),
            menu(sch(), await at(pt), 'New item...')]);
        await open(kind);
        await callback(async () => menu(sch(), await at(pt), 'Add item of 3 days'));
        const added = item(kind, lastId(store(kind).items));
        assert.deepEqual([added.project, added.name, added.begin, added.end], ['5', 'New item', day, days(day, 3)], kind);
        assert.match((await boxAt(pt)).text, /New item/);
        if (kind == 'db') psql(`DELETE FROM "PlanItem" WHERE "PlanItem_ID" = ${added.id}`);
    }
});

test('the next and previous page buttons move the time window', async () => {
    for (const kind of kinds) {
        await open(kind);
        const first = await firstDay(), review = item(kind, 2);
        await callback(() => page.click('#Sch a[href*="PressNextPage"]'));
        assert.equal(await firstDay(), first + 35 * 864e5, kind);
        assert.doesNotMatch(await sch().innerText(), /2025 June/);
        assert.equal(await box(review.name).count(), 0);
        await callback(() => page.click('#Sch a[href*="PressPreviousPage"]'));
        assert.equal(await firstDay(), first);
        assert.match(await sch().innerText(), /2025 June/);
        assert.equal(await box(review.name).count(), 1);
    }
});

test('"Load default data" replaces the XML plan with the default one', async () => {
    await open('xml');
    await callback(() => row(name('xml', 7)).locator('xpath=..').locator('img').click());
    const defaults = store('xml', new URL('DefaultsProjectsPlanner.xml', appData));
    assert.notDeepEqual(store('xml'), defaults);
    await Promise.all([page.waitForNavigation(), page.click('text=Load default data')]);
    assert.deepEqual(store('xml'), defaults);
    assert.equal(await row(name('xml', 8)).count(), 0);
});
