<%@ Control Language="C#" Inherits="userControls_adj_print" %>
