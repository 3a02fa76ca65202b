<%@ Control Language="C#" Inherits="userControls_inv_check_print" %>
