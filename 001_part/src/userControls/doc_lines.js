// The line grid of the transfer and offer editors: an item typed by name, barcode or id is looked up through the page
// methods of add_move.aspx / add_offer.aspx (item, its units, its stock and expiry dates, its price); a name that is not
// found stays as typed, so saving reports it and opens the new-item form.
var doc_lines = {
  pm: function (name, args, ok) {
    var x = new XMLHttpRequest();
    x.open('POST', location.pathname + '/' + name, true);
    x.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
    x.onload = function () { if (x.status == 200) ok(JSON.parse(x.responseText).d); };
    x.send(JSON.stringify(args));
  },
  cell: function (input, field) { return input.closest('tr').querySelector('[name$="$' + field + '"]'); },
  fill: function (select, list, value) {
    if (!select) return;
    select.innerHTML = '';
    for (var i = 0; i < (list || []).length; i++) select.add(new Option(list[i], list[i], false, list[i] == value));
  },
  info: function (input, text) {
    var s = input.parentNode.querySelector('.doc_info');
    if (!s) { s = document.createElement('small'); s.className = 'doc_info'; input.parentNode.appendChild(s); }
    s.textContent = text;
  },
  init: function (grid, kind) {
    doc_lines.kind = kind;
    grid.GetMainElement().addEventListener('change', function (ev) {
      var t = ev.target;
      if (/\$item_id$/.test(t.name)) doc_lines.item(t);
      else if (/\$unit_id$/.test(t.name)) doc_lines.unit(t);
    });
    setTimeout(function () { if (grid.cpAddAccount && grid.cpCusName) cp.PerformCallback(grid.cpCusName); }, 0);
  },
  item: function (t) {
    doc_lines.pm('ProcessRequest_item_id', { item_name_: t.value }, function (r) {
      if (!r) { doc_lines.info(t, 'غير موجود'); return; }
      t.value = r[0];
      doc_lines.info(t, r[1]);
      var u = doc_lines.cell(t, 'unit_id'), d = doc_lines.cell(t, 'item_date');
      doc_lines.pm('ProcessRequest_units', { item_id_: +r[0] }, function (list) { doc_lines.fill(u, list, r[2]); doc_lines.unit(u); });
      if (d && doc_lines.kind == 'move')
        doc_lines.pm('ProcessRequest_end_date', { br_id_: +br_name.GetValue(), item_id_: +r[0] }, function (list) { doc_lines.fill(d, list, list[0]); });
    });
  },
  unit: function (u) {
    var t = doc_lines.cell(u, 'item_id'), d = doc_lines.cell(u, 'item_date');
    if (!u || !/^\d+$/.test(t.value)) return;
    if (doc_lines.kind == 'move')
      doc_lines.pm('ProcessRequest_qty', { item_id_: t.value, unit_name_: u.value, curr_name_: '0', tr_type_: '3', is_back_: false,
        branch_id_: String(br_name.GetValue()), item_date_: d ? d.value : '', end_date_flag: !!d }, function (r) { doc_lines.info(u, 'الرصيد: ' + r[2]); });
    else
      doc_lines.pm('ProcessRequest_qty', { item_id_: t.value, unit_name_: u.value, curr_name_: String(curr.GetValue() || 0), tr_type_: '8',
        is_back_: false, branch_id_: String(br_name.GetValue()), b_tr_id: '0' }, function (r) {
          var p = doc_lines.cell(u, 'item_price');
          if (p) p.value = r[0];
          doc_lines.info(u, 'الرصيد: ' + r[1]);
        });
  },
  done: function (cp) {
    var m = document.getElementById('doc_msg');
    if (m) m.textContent = cp.cp_bill_succ ? 'تم الحفظ' : cp.cp_error ? 'لم يتم الحفظ' : '';
  }
};
