/*
 * Sent into the game's web UI every two seconds: adds the Take All to Trunk button once, refreshes
 * its label from window.__trunkanywhereLabel on each run, and posts the mod's message on a click.
 * A failure is posted as a diag message.
 */
(function () {
    var prefix = 'slmod|trunkanywhere|';
    try {
        var button = document.getElementById('trunkanywhere-take-all');
        if (!button) {
            button = document.createElement('button');
            button.id = 'trunkanywhere-take-all';
            button.style.cssText = 'position:fixed;right:16px;bottom:16px;z-index:10000';
            button.addEventListener('click', function () {
                window.vuplex.postMessage(prefix + 'takeAllToTrunk');
            });
            document.body.appendChild(button);
        }
        button.textContent = window.__trunkanywhereLabel;
    } catch (e) {
        window.vuplex.postMessage(prefix + 'diag|page script failed: ' + e);
    }
})();
