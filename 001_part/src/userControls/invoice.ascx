<%@ Control Language="C#" Inherits="userControls_invoice" %>
