// Stand-in for the DevExpress ASP.NET controls: the client script (one object per control; window[ClientInstanceName]).
// Every server round trip is an ordinary postback through ASP.NET's __doPostBack(uniqueID, argument);
// the argument formats are written at the top of ASPxGridView.cs and ASPxCallbackPanel.cs.
(function (w, d) {
    if (w.dxs) return;

    var all = {}, list = [], started = false, scheduled = false;

    function field(f, name) {
        var i = f.elements[name];
        if (!i) {
            i = d.createElement('input');
            i.type = 'hidden';
            i.name = name;
            i.id = name;
            f.appendChild(i);
        }
        return i;
    }

    function post(uid, arg) {
        arg = arg == null ? '' : String(arg);
        if (typeof w.__doPostBack === 'function') { w.__doPostBack(uid, arg); return; }
        var f = d.forms[0];
        if (!f) return;
        field(f, '__EVENTTARGET').value = uid;
        field(f, '__EVENTARGUMENT').value = arg;
        f.submit();
    }

    function ClientControl(o, events) {
        this.name = o.name || '';
        this.id = o.id;
        this.uniqueID = o.uid;
        this.type = o.type;
        this.options = o;
        this.events = events || {};
        var p = o.props || {};
        for (var k in p) if (Object.prototype.hasOwnProperty.call(p, k)) this[k] = p[k];
    }

    var P = ClientControl.prototype;

    P.GetMainElement = function () { return d.getElementById(this.id); };

    // Calls the ClientSideEvents handler `name` as handler(s, e); returns e.
    P.RaiseEvent = function (name, e) {
        e = e || {};
        var h = this.events[name];
        if (h) h(this, e);
        return e;
    };

    P.GetVisible = function () {
        var el = this.GetMainElement();
        return !!el && el.style.display !== 'none';
    };

    P.SetVisible = function (visible) {
        var el = this.GetMainElement();
        if (el) el.style.display = visible ? '' : 'none';
    };

    P.GetEnabled = function () {
        var el = this.GetMainElement();
        return !!el && !el.disabled && el.getAttribute('data-dxs-disabled') !== '1';
    };

    P.SetEnabled = function (enabled) {
        var el = this.GetMainElement();
        if (!el) return;
        if ('disabled' in el && /^(INPUT|BUTTON|SELECT|TEXTAREA)$/.test(el.tagName)) el.disabled = !enabled;
        if (enabled) el.removeAttribute('data-dxs-disabled'); else el.setAttribute('data-dxs-disabled', '1');
        var inner = el.querySelectorAll ? el.querySelectorAll('input,button,select,textarea') : [];
        for (var i = 0; i < inner.length; i++) inner[i].disabled = !enabled;
    };

    // Editors, labels and buttons.
    P.GetText = function () {
        var el = this.GetMainElement();
        if (!el) return '';
        return el.tagName === 'INPUT' || el.tagName === 'TEXTAREA' ? el.value : (el.textContent || '');
    };

    P.SetText = function (text) {
        var el = this.GetMainElement();
        if (!el) return;
        text = text == null ? '' : String(text);
        if (el.tagName === 'INPUT' || el.tagName === 'TEXTAREA') el.value = text; else el.textContent = text;
    };

    P.GetValue = function () {
        var t = this.GetText();
        return this.type === 'textbox' && t === '' ? null : t;
    };

    P.SetValue = function (value) { this.SetText(value); };

    P.Focus = function () {
        var el = this.GetMainElement();
        if (el && el.focus) el.focus();
    };

    // Callback panel: posts arg as is. Grid: posts 'custom|' + arg (options.callbackPrefix).
    P.PerformCallback = function (arg) {
        post(this.uniqueID, (this.options.callbackPrefix || '') + (arg == null ? '' : String(arg)));
    };

    // Button.
    P.DoClick = function () {
        var el = this.GetMainElement();
        if (el) el.click();
    };

    // Grid.
    P.GetFocusedRowIndex = function () {
        var f = d.getElementById(this.id + '_FR');
        var n = f ? parseInt(f.value, 10) : -1;
        return isNaN(n) ? -1 : n;
    };

    P.SetFocusedRowIndex = function (visibleIndex) {
        var f = d.getElementById(this.id + '_FR');
        if (f) f.value = String(visibleIndex);
        var el = this.GetMainElement();
        if (!el) return;
        var rows = el.querySelectorAll('tr.dxgvDataRow');
        for (var i = 0; i < rows.length; i++) {
            var on = rows[i].getAttribute('data-vi') === String(visibleIndex);
            var c = rows[i].className.replace(/\s*dxgvFocusedRow/g, '');
            rows[i].className = on ? c + ' dxgvFocusedRow' : c;
        }
    };

    P.GetRowKey = function (visibleIndex) {
        var el = this.GetMainElement();
        var row = el && el.querySelector('tr.dxgvDataRow[data-vi="' + visibleIndex + '"]');
        return row ? row.getAttribute('data-key') : null;
    };

    P.GetVisibleRowsOnPage = function () {
        var el = this.GetMainElement();
        return el ? el.querySelectorAll('tr.dxgvDataRow').length : 0;
    };

    P.GotoPage = function (pageIndex) { post(this.uniqueID, 'page|' + pageIndex); };
    P.SortBy = function (fieldName) { post(this.uniqueID, 'sort|' + fieldName); };
    P.Refresh = function () { post(this.uniqueID, 'refresh'); };

    function start() {
        if (started) return;
        started = true;
        var i, c, redirect = null;
        for (i = 0; i < list.length; i++) list[i].RaiseEvent('Init', {});
        for (i = 0; i < list.length; i++) {
            c = list[i];
            if (c.options.callback && c.events.EndCallback) {
                c.RaiseEvent('EndCallback', { command: c.options.command || '' });
            } else if (!redirect && (c.cp_redirect === true || c.cp_redirect === 'true') && c.cp_redirect_url) {
                redirect = c.cp_redirect_url;
            }
        }
        if (redirect) w.location.href = redirect;
    }

    w.dxs = {
        create: function (options, events) {
            var c = new ClientControl(options, events);
            all[c.id] = c;
            list.push(c);
            if (c.name) w[c.name] = c;
            if (!scheduled) {
                scheduled = true;
                if (d.readyState === 'loading') d.addEventListener('DOMContentLoaded', start);
                else setTimeout(start, 0);
            }
            return c;
        },
        get: function (id) { return all[id] || null; },
        post: post,
        // Button onclick: runs ClientSideEvents.Click; returns whether the browser should submit.
        click: function (id) {
            var c = all[id];
            if (!c) return true;
            if (!c.GetEnabled()) return false;
            var e = c.RaiseEvent('Click', { processOnServer: !!c.options.autoPostBack });
            return !!(c.options.autoPostBack && e.processOnServer);
        },
        // Editor onchange.
        changed: function (id) {
            var c = all[id];
            if (c) c.RaiseEvent('ValueChanged', {});
        },
        // Grid row click: focuses the row (client side; posted with the next postback).
        rowClick: function (id, visibleIndex) {
            var c = all[id];
            if (!c) return;
            c.SetFocusedRowIndex(visibleIndex);
            c.RaiseEvent('FocusedRowChanged', {});
        }
    };
})(window, document);
