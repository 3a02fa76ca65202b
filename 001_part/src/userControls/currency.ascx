<%@ Control Language="C#" Inherits="userControls_currency" %>
<%@ Register Src="~/userControls/add_curr_price.ascx" TagPrefix="uc" TagName="add_curr_price" %>
<%@ Register Src="~/userControls/add_curr_price_tr.ascx" TagPrefix="uc" TagName="add_curr_price_tr" %>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="gv_curr" DataSourceID="SqlDataSource1" KeyFieldName="id" AutoGenerateColumns="False"
  OnFocusedRowChanged="ASPxGridView1_FocusedRowChanged" OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize">
  <SettingsBehavior AllowFocusedRow="true" />
  <ClientSideEvents FocusedRowChanged="function(s,e){ gv_curr_price.PerformCallback(s.GetRowKey(s.GetFocusedRowIndex())); }" />
  <Columns>
    <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" />
    <dx:GridViewDataTextColumn FieldName="id" Caption="#" ReadOnly="true" />
    <dx:GridViewDataTextColumn FieldName="name" Caption="العملة" />
    <dx:GridViewDataTextColumn FieldName="code_name" Caption="الرمز" />
  </Columns>
</dx:ASPxGridView>
<h3>أسعار الصرف</h3>
<dx:ASPxGridView ID="ASPxGridView2" runat="server" ClientInstanceName="gv_curr_price" DataSourceID="SqlDataSource2" KeyFieldName="curr_id;f_date" AutoGenerateColumns="False"
  OnCustomCallback="ASPxGridView2_CustomCallback" OnInitNewRow="ASPxGridView2_InitNewRow" OnCellEditorInitialize="ASPxGridView2_CellEditorInitialize"
  OnRowInserted="ASPxGridView2_RowInserted" OnRowUpdated="ASPxGridView2_RowUpdated" OnRowDeleted="ASPxGridView2_RowDeleted">
  <Columns>
    <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" ShowDeleteButton="true" />
    <dx:GridViewDataComboBoxColumn FieldName="curr_id" Caption="العملة">
      <PropertiesComboBox DataSourceID="SqlDataSource1" ValueField="id" TextField="name" ValueType="System.Int32" />
    </dx:GridViewDataComboBoxColumn>
    <dx:GridViewDataDateColumn FieldName="f_date" Caption="من تاريخ" />
    <dx:GridViewDataDateColumn FieldName="t_date" Caption="إلى تاريخ" ReadOnly="true" />
    <dx:GridViewDataSpinEditColumn FieldName="price" Caption="السعر" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxButton ID="btn_add_price" runat="server" Text="سعر من تاريخ" AutoPostBack="false">
  <ClientSideEvents Click="function(s,e){ add_curr_show(); }" />
</dx:ASPxButton>
<dx:ASPxButton ID="btn_tr_price" runat="server" Text="أسعار قيود المستند" AutoPostBack="false">
  <ClientSideEvents Click="function(s,e){ curr_tr_show(); }" />
</dx:ASPxButton>
<uc:add_curr_price ID="add_curr_price" runat="server" />
<uc:add_curr_price_tr ID="add_curr_price_tr" runat="server" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select id, name, code_name from currency order by id"
  InsertCommand="insert into currency (name, code_name) values (?, ?)"
  UpdateCommand="update currency set name = ?, code_name = ? where id = ?">
  <InsertParameters><asp:Parameter Name="name" /><asp:Parameter Name="code_name" /></InsertParameters>
  <UpdateParameters><asp:Parameter Name="name" /><asp:Parameter Name="code_name" /><asp:Parameter Name="id" Type="Int32" /></UpdateParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource2" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
  ProviderName="<%$ ConnectionStrings:connectionString.ProviderName %>"
  SelectCommand="select p.curr_id, p.f_date, p.t_date, p.price from currency_price p join currency c on c.id = p.curr_id
    where p.curr_id = ? and c.id = ? order by p.f_date desc"
  InsertCommand="insert into currency_price (curr_id, f_date, price) values (?, ?, abs(?))"
  UpdateCommand="update currency_price set f_date = ?, price = abs(?) where curr_id = ? and f_date = ?"
  DeleteCommand="delete from currency_price where curr_id = ? and f_date = ?" OldValuesParameterFormatString="original_{0}">
  <SelectParameters>
    <asp:SessionParameter Name="curr_id" SessionField="curr_id" DefaultValue="-1" /><asp:SessionParameter Name="curr_id2" SessionField="curr_id" DefaultValue="-1" />
  </SelectParameters>
  <InsertParameters><asp:Parameter Name="curr_id" Type="Int32" /><asp:Parameter Name="f_date" Type="DateTime" /><asp:Parameter Name="price" Type="Decimal" /></InsertParameters>
  <UpdateParameters>
    <asp:Parameter Name="f_date" Type="DateTime" /><asp:Parameter Name="price" Type="Decimal" />
    <asp:Parameter Name="original_curr_id" Type="Int32" /><asp:Parameter Name="original_f_date" Type="DateTime" />
  </UpdateParameters>
  <DeleteParameters><asp:Parameter Name="original_curr_id" Type="Int32" /><asp:Parameter Name="original_f_date" Type="DateTime" /></DeleteParameters>
</asp:SqlDataSource>
<script type="text/javascript">
  // Enter in an editor saves: the currency row, the rate popup (editor_KeyDown) or the rate row (editor_KeyDown2).
  function editor_KeyDown(s, e) {
    if (e.htmlEvent.keyCode != 13) return;
    e.htmlEvent.preventDefault();
    if (s.name == 'curr_price_add') cp_add_curr.PerformCallback('1'); else gv_curr.UpdateEdit();
  }
  function editor_KeyDown2(s, e) {
    if (e.htmlEvent.keyCode != 13) return;
    e.htmlEvent.preventDefault();
    gv_curr_price.UpdateEdit();
  }
  // The rate popup opens on the focused currency and today's date.
  function add_curr_show() {
    var row = gv_curr.GetMainElement().querySelector('tr.dxgvFocusedRow');
    curr_name_add.SetText(row ? row.cells[2].innerText.trim() : '');
    curr_date_add.SetText(new Date().toISOString().substring(0, 10));
    pc_add_curr.Show();
  }
  // The rates of the voucher being written in this session (document -3).
  function curr_tr_show() {
    hf_bill_id.Set('cpVal', '-3');
    pc_curr_tr.Show();
    cp_curr_tr.PerformCallback('-1');
  }
</script>
