// Browser tests of the demo site, which must already run (bash site.sh start).
// The planner pages must load without a server error; the project and item edit forms must load,
// save, return to the planner and leave the change in the database or the XML file.
import { test, before, after } from 'node:test';
import assert from 'node:assert/strict';
import { copyFileSync, readFileSync } from 'node:fs';
import { base, launch, psql } from './common.mjs';

const appData = new URL('../../WebSchedulerDemo/src/App_Data/', import.meta.url);
const xmlFile = new URL('ProjectsPlanner.xml', appData);
let browser, page;

before(async () => {
    browser = await launch();
    page = await browser.newPage();
    // The XML forms work on the working file, so each run starts it from the default plan.
    copyFileSync(new URL('DefaultsProjectsPlanner.xml', appData), xmlFile);
});

after(() => browser.close());

// Opens a page and checks it came without a server error.
async function open(path) {
    const response = await page.goto(base + path);
    assert.equal(response.status(), 200, path);
    await assertNoError();
}

async function assertNoError() {
    assert.doesNotMatch(await page.content(), /Server Error|Error 500|Exception/, page.url());
}

// Clicks Save and waits for the planner page the form redirects to.
async function save(folder) {
    await Promise.all([page.waitForURL(new RegExp(`/${folder}/default\\.aspx$`, 'i')), page.click('#SaveButton')]);
    await assertNoError();
    assert.equal(await page.locator('#Sch').count(), 1);
}

// The element of the given table with the given ID in the XML file, as text.
function xmlRow(table, idName, id) {
    const rows = readFileSync(xmlFile, 'utf8').match(new RegExp(`<${table}>[\\s\\S]*?</${table}>`, 'g'));
    return rows.find(r => r.includes(`<${idName}>${id}</${idName}>`));
}

// Another colour of the forms' list than the one selected.
async function otherColor() {
    const current = await page.inputValue('#ColorDropList');
    return current === '#C0FFC0' ? '#FFC0C0' : '#C0FFC0';
}

test('both planner pages load without a server error', async () => {
    await open('/db/Default.aspx');
    assert.equal(await page.locator('#Sch').count(), 1);
    await open('/xml/default.aspx');
    assert.equal(await page.locator('#Sch').count(), 1);
});

test('project form saves name, description and colour (database)', async () => {
    await open('/db/Project.aspx?id=2');
    assert.equal(await page.inputValue('#NameText'), psql('SELECT "Name" FROM "Projects" WHERE "Project_ID" = 2'));
    const name = `Design ${Date.now()}`, color = await otherColor();
    await page.fill('#NameText', name);
    await page.fill('#DescriptionText', 'Changed by the test');
    await page.selectOption('#ColorDropList', color);
    await save('db');
    assert.equal(psql('SELECT "Name", "Description", "Color" FROM "Projects" WHERE "Project_ID" = 2'),
        `${name}|Changed by the test|${color}`);
});

test('item form saves name, dates, flags and colour; new item and id=null (database)', async () => {
    await open('/db/PlanItem.aspx?id=3');
    assert.equal(await page.inputValue('#NameText'), psql('SELECT "Name" FROM "PlanItem" WHERE "PlanItem_ID" = 3'));
    const name = `Backend ${Date.now()}`, color = await otherColor();
    const busy = !(await page.isChecked('#BusyCheck')), important = !(await page.isChecked('#ImportantCheck'));
    await page.fill('#NameText', name);
    await page.fill('#DateBeginText', '2025-06-10 08:00:00');
    await page.fill('#DateEndText', '2025-06-19 16:00:00');
    await page.setChecked('#BusyCheck', busy);
    await page.setChecked('#ImportantCheck', important);
    await page.selectOption('#ColorDropList', color);
    await save('db');
    assert.equal(psql('SELECT "Name", "DateBegin", "DateEnd", "Busy", "Important", "Color" FROM "PlanItem" WHERE "PlanItem_ID" = 3'),
        `${name}|2025-06-10 08:00:00|2025-06-19 16:00:00|${busy ? 't' : 'f'}|${important ? 't' : 'f'}|${color}`);

    const count = psql('SELECT count(*) FROM "PlanItem"');
    await open('/db/PlanItem.aspx?id=null');
    assert.equal(await page.locator('#Sch').count(), 1);
    assert.equal(psql('SELECT count(*) FROM "PlanItem"'), count);

    await open(`/db/PlanItem.aspx?dt=${Date.UTC(2025, 5, 11)}&row=5`);
    const newName = `New ${Date.now()}`;
    await page.fill('#NameText', newName);
    await save('db');
    assert.equal(psql(`SELECT "Project_ID", "DateBegin", "DateEnd" FROM "PlanItem" WHERE "Name" = '${newName}'`),
        '5|2025-06-11 00:00:00|2025-06-12 00:00:00');
    psql(`DELETE FROM "PlanItem" WHERE "Name" = '${newName}'`);
});

test('project form saves name, description and colour (XML file)', async () => {
    await open('/xml/Project.aspx?id=2');
    assert.equal(await page.inputValue('#NameText'), 'Design');
    await page.fill('#NameText', 'Design changed');
    await page.fill('#DescriptionText', 'Changed by the test');
    await page.selectOption('#ColorDropList', '#C0FFC0');
    await save('xml');
    const row = xmlRow('Projects', 'Project_ID', 2);
    assert.match(row, /<Name>Design changed<\/Name>/);
    assert.match(row, /<Description>Changed by the test<\/Description>/);
    assert.match(row, /<Color>#C0FFC0<\/Color>/);
});

test('item form saves name, dates, flags and colour; new item and id=null (XML file)', async () => {
    await open('/xml/PlanItem.aspx?id=3');
    assert.equal(await page.inputValue('#NameText'), 'Backend');
    await page.fill('#NameText', 'Backend changed');
    await page.fill('#DateBeginText', '2025-06-10 08:00:00');
    await page.fill('#DateEndText', '2025-06-19 16:00:00');
    await page.setChecked('#BusyCheck', false);
    await page.setChecked('#ImportantCheck', true);
    await page.selectOption('#ColorDropList', '');
    await save('xml');
    const row = xmlRow('PlanItem', 'PlanItem_ID', 3);
    assert.match(row, /<Name>Backend changed<\/Name>/);
    assert.match(row, /<DateBegin>2025-06-10T08:00:00<\/DateBegin>/);
    assert.match(row, /<DateEnd>2025-06-19T16:00:00<\/DateEnd>/);
    assert.match(row, /<Busy>false<\/Busy>/);
    assert.match(row, /<Important>true<\/Important>/);
    assert.doesNotMatch(row, /<Color>/);

    const before = readFileSync(xmlFile, 'utf8');
    await open('/xml/PlanItem.aspx?id=null');
    assert.equal(await page.locator('#Sch').count(), 1);
    assert.equal(readFileSync(xmlFile, 'utf8'), before);

    await open(`/xml/PlanItem.aspx?dt=${Date.UTC(2025, 5, 11)}&row=5`);
    await page.fill('#NameText', 'New item from test');
    await save('xml');
    const added = xmlRow('PlanItem', 'Name', 'New item from test');
    assert.match(added, /<Project_ID>5<\/Project_ID>/);
    assert.match(added, /<DateBegin>2025-06-11T00:00:00<\/DateBegin>/);
});
