// The page script on a page with just what it touches: run twice it adds one button, whose click
// posts the take-all message, and a failure is posted as a diag message.
const test = require('node:test');
const assert = require('node:assert');
const fs = require('node:fs');
const path = require('node:path');
const vm = require('node:vm');

const script = fs.readFileSync(path.join(__dirname, '..', 'src', 'page.js'), 'utf8');

function page() {
    const posted = [];
    const added = [];
    const context = {
        window: { vuplex: { postMessage: message => posted.push(message) } },
        document: {
            getElementById: id => added.find(element => element.id === id) || null,
            createElement: () => ({ style: {}, addEventListener(type, listener) { this['on' + type] = listener; } }),
            body: { appendChild: element => added.push(element) },
        },
    };
    return { posted, added, context };
}

test('run twice, the script adds one button with the newest label, whose click posts take all', () => {
    const { posted, added, context } = page();
    context.window.__trunkanywhereLabel = 'Take All to Trunk';
    vm.runInNewContext(script, context);
    context.window.__trunkanywhereLabel = '全部放入后备箱';
    vm.runInNewContext(script, context);
    assert.strictEqual(added.length, 1);
    assert.strictEqual(added[0].textContent, '全部放入后备箱');
    added[0].onclick();
    assert.deepStrictEqual(posted, ['slmod|trunkanywhere|takeAllToTrunk']);
});

test('a failure is posted as a diag message', () => {
    const { posted, context } = page();
    context.document.body = null;
    vm.runInNewContext(script, context);
    assert.match(posted[0], /^slmod\|trunkanywhere\|diag\|page script failed: TypeError/);
});
