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
    // The element that holds an editor's value: the input itself, or the inner input/select (id + '_I').
    P.GetInputElement = function () {
        return d.getElementById(this.id + '_I') || this.GetMainElement();
    };

    P.GetText = function () {
        var el = this.GetInputElement();
        if (!el) return '';
        if (el.tagName === 'SELECT') return el.selectedIndex >= 0 ? el.options[el.selectedIndex].text : '';
        return el.tagName === 'INPUT' || el.tagName === 'TEXTAREA' ? el.value : (el.textContent || '');
    };

    P.SetText = function (text) {
        var el = this.GetInputElement();
        if (!el) return;
        text = text == null ? '' : String(text);
        if (el.tagName === 'SELECT') {
            for (var i = 0; i < el.options.length; i++) if (el.options[i].text === text) { el.selectedIndex = i; return; }
            return;
        }
        if (el.tagName === 'INPUT' || el.tagName === 'TEXTAREA') el.value = text; else el.textContent = text;
    };

    P.GetValue = function () {
        var el = this.GetInputElement();
        if (this.type === 'checkbox') return !!(el && el.checked);
        if (this.type === 'radiolist') {
            var r = this.GetMainElement().querySelectorAll('input[type=radio]');
            for (var i = 0; i < r.length; i++) if (r[i].checked) return r[i].value;
            return null;
        }
        if (this.type === 'combobox') return el && el.value !== '' ? el.value : null;
        var t = this.GetText();
        return this.type === 'textbox' && t === '' ? null : t;
    };

    P.SetValue = function (value) {
        var el = this.GetInputElement();
        var v = value == null ? '' : String(value);
        if (this.type === 'checkbox') { if (el) el.checked = !!value; return; }
        if (this.type === 'radiolist') {
            var r = this.GetMainElement().querySelectorAll('input[type=radio]');
            for (var i = 0; i < r.length; i++) r[i].checked = r[i].value === v;
            return;
        }
        if (this.type === 'combobox') {
            if (!el) return;
            for (var j = 0; j < el.options.length; j++) if (el.options[j].value === v) { el.selectedIndex = j; return; }
            var o = d.createElement('option');
            o.value = v; o.text = v;
            el.appendChild(o);
            el.value = v;
            return;
        }
        this.SetText(value);
    };

    P.GetChecked = function () { return this.GetValue() === true; };
    P.SetChecked = function (checked) { this.SetValue(!!checked); };

    // Combo box / radio list: index among the items (the combo's empty placeholder option does not count).
    P.GetSelectedIndex = function () {
        var el = this.GetInputElement();
        if (this.type === 'radiolist') {
            var r = this.GetMainElement().querySelectorAll('input[type=radio]');
            for (var i = 0; i < r.length; i++) if (r[i].checked) return i;
            return -1;
        }
        if (!el || el.tagName !== 'SELECT' || el.value === '') return -1;
        var offset = el.options.length && el.options[0].value === '' ? 1 : 0;
        return el.selectedIndex - offset;
    };

    P.SetSelectedIndex = function (index) {
        var el = this.GetInputElement();
        if (this.type === 'radiolist') {
            var r = this.GetMainElement().querySelectorAll('input[type=radio]');
            for (var i = 0; i < r.length; i++) r[i].checked = i === index;
            return;
        }
        if (!el || el.tagName !== 'SELECT') return;
        var offset = el.options.length && el.options[0].value === '' ? 1 : 0;
        el.selectedIndex = index < 0 ? (offset ? 0 : -1) : index + offset;
    };

    P.Focus = function () {
        var el = this.GetInputElement();
        if (el && el.focus) el.focus();
    };

    // Hidden field: the values are a JSON object in the hidden input.
    function hfRead(c) {
        var el = c.GetMainElement();
        try { return el && el.value ? JSON.parse(el.value) : {}; } catch (e) { return {}; }
    }
    function hfWrite(c, values) {
        var el = c.GetMainElement();
        if (el) el.value = JSON.stringify(values);
    }
    P.Get = function (key) { var v = hfRead(this)[key]; return v === undefined ? null : v; };
    P.Set = function (key, value) { var v = hfRead(this); v[key] = value; hfWrite(this, v); };
    P.Contains = function (key) { return Object.prototype.hasOwnProperty.call(hfRead(this), key); };
    P.Remove = function (key) { var v = hfRead(this); delete v[key]; hfWrite(this, v); };
    P.Clear = function () { hfWrite(this, {}); };

    // Popup: shown state goes to the hidden input id + '_S', posted with the next postback.
    P.Show = function () { setPopup(this, true); };
    P.Hide = function () { setPopup(this, false); };
    P.IsVisible = function () { return this.GetVisible(); };
    function setPopup(c, visible) {
        var el = c.GetMainElement(), m = d.getElementById(c.id + '_M'), s = d.getElementById(c.id + '_S');
        if (el) el.style.display = visible ? '' : 'none';
        if (m) m.style.display = visible ? '' : 'none';
        if (s) s.value = visible ? '1' : '0';
        c.RaiseEvent(visible ? 'Shown' : 'CloseUp', {});
    }

    // Upload control: posts the form (with the chosen file) to the control.
    P.Upload = function () { post(this.uniqueID, 'upload'); };

    // Callback panel: posts arg as is. Grid: posts 'custom|' + arg (options.callbackPrefix).
    P.PerformCallback = function (arg) {
        var command = (this.options.callbackPrefix || '') + (arg == null ? '' : String(arg));
        this.RaiseEvent('BeginCallback', { command: command });
        post(this.uniqueID, command);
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
    P.AddNewRow = function () { post(this.uniqueID, 'addnew'); };
    P.StartEditRow = function (visibleIndex) { this.StartEditRowByKey(this.GetRowKey(visibleIndex)); };
    P.StartEditRowByKey = function (key) { if (key != null) post(this.uniqueID, 'startedit|' + key); };
    P.UpdateEdit = function () {
        var o = this.options;
        post(this.uniqueID, o.saveCommand === 'update' ? 'update|' + o.editKey : o.saveCommand);
    };
    P.CancelEdit = function () { post(this.uniqueID, 'canceledit'); };
    P.DeleteRow = function (visibleIndex) { this.DeleteRowByKey(this.GetRowKey(visibleIndex)); };
    P.DeleteRowByKey = function (key) { if (key != null) post(this.uniqueID, 'delete|' + key); };
    P.IsEditing = function () { return !!this.options.isEditing; };
    P.IsNewRowEditing = function () { return !!this.options.isNew; };

    function start() {
        if (started) return;
        started = true;
        var i, c, redirect = null;
        for (i = 0; i < list.length; i++) list[i].RaiseEvent('Init', {});
        for (i = 0; i < list.length; i++) if (list[i].options.focus) list[i].Focus();
        for (i = 0; i < list.length; i++) {
            var u = list[i].options.uploaded;
            if (u) list[i].RaiseEvent('FileUploadComplete', { callbackData: u.callbackData, isValid: u.isValid, errorText: u.errorText });
        }
        for (i = 0; i < list.length; i++) {
            c = list[i];
            if (c.options.callbackError != null) {
                if (!c.RaiseEvent('CallbackError', { message: c.options.callbackError, handled: false }).handled) w.alert(c.options.callbackError);
            } else if (c.options.callback && c.events.EndCallback) {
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
        // Editor keydown: runs ClientSideEvents.KeyDown with e.htmlEvent.
        keyDown: function (id, ev) {
            var c = all[id];
            if (c) c.RaiseEvent('KeyDown', { htmlEvent: ev });
            return !ev.defaultPrevented;
        },
        // Grid row click: focuses the row (client side, posted with the next postback; at once with focusOnServer).
        rowClick: function (id, visibleIndex) {
            var c = all[id];
            if (!c) return;
            var changed = c.GetFocusedRowIndex() !== visibleIndex;
            c.SetFocusedRowIndex(visibleIndex);
            if (!changed) return;
            c.RaiseEvent('FocusedRowChanged', {});
            if (c.options.focusOnServer) post(c.uniqueID, 'focus|' + visibleIndex);
        },
        rowDblClick: function (id, visibleIndex) {
            var c = all[id];
            if (c) c.RaiseEvent('RowDblClick', { visibleIndex: visibleIndex });
        },
        // Grid toolbar item: ClientSideEvents.ToolbarItemClick may keep it on the client (e.processOnServer = false).
        toolbarClick: function (id, name) {
            var c = all[id];
            if (!c) return false;
            var e = c.RaiseEvent('ToolbarItemClick', { item: { name: name }, processOnServer: true, usePostBack: true });
            if (e.processOnServer) post(c.uniqueID, 'toolbar|' + name);
            return false;
        },
        // Tree view node: ClientSideEvents.NodeClick gets e.node; posts "node|name" when the server handles clicks.
        nodeClick: function (id, name, text) {
            var c = all[id];
            if (!c) return;
            var e = c.RaiseEvent('NodeClick', {
                node: { name: name, text: text, GetText: function () { return text; }, GetName: function () { return name; } },
                processOnServer: !!c.options.nodeClickOnServer
            });
            if (e.processOnServer) post(c.uniqueID, 'node|' + name);
        },
        // Combo box filter box: Enter posts "filter|text".
        comboFilter: function (id, ev, minLength) {
            if ((ev.keyCode || ev.which) !== 13) return true;
            var c = all[id], f = d.getElementById(id + '_F');
            if (c && f && f.value.length >= minLength) post(c.uniqueID, 'filter|' + f.value);
            return false;
        }
    };

    // The helpers markup scripts use with DevExpress editors.
    w.ASPxClientUtils = w.ASPxClientUtils || {
        GetKeyCode: function (ev) { return ev ? (ev.keyCode || ev.which || 0) : 0; },
        PreventEvent: function (ev) { if (ev && ev.preventDefault) ev.preventDefault(); return false; },
        PreventEventAndBubble: function (ev) {
            if (ev && ev.preventDefault) ev.preventDefault();
            if (ev && ev.stopPropagation) ev.stopPropagation();
            return false;
        }
    };
})(window, document);
