// What the browser test files share: the site's address, Chromium, and queries on the planner
// database.
import { execFileSync } from 'node:child_process';
import { chromium } from 'playwright-core';

export const base = process.env.SITE_URL || 'http://127.0.0.1:8090';

export function launch() {
    return chromium.launch({
        executablePath: '/usr/bin/chromium',
        args: ['--headless', '--no-sandbox', '--disable-gpu', '--no-first-run', '--disable-background-networking',
            '--disable-component-update', '--disable-sync'],
    });
}

// The rows a query on the planner database gives, fields separated by the separator.
export function psql(query, separator = '|') {
    return execFileSync('psql', ['-h', '127.0.0.1', '-p', process.env.PG_PORT || '5544', '-U', 'postgres', '-d', 'planner',
        '-tA', '-F', separator, '-c', query]).toString().trim();
}
