<%@ Control Language="C#" Inherits="userControls_bill_print" %>
<p>لا توجد فاتورة للطباعة.</p>
