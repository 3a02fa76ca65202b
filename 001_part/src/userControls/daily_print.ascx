<%@ Control Language="C#" Inherits="userControls_daily_print" %>
