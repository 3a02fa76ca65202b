<%@ Control Language="C#" Inherits="userControls_move_print" %>
