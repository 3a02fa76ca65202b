<%@ Control Language="C#" Inherits="userControls_inv_print" %>
