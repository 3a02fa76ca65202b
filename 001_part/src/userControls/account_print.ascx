<%@ Control Language="C#" Inherits="userControls_account_print" %>
