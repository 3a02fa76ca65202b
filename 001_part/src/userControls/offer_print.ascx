<%@ Control Language="C#" Inherits="userControls_offer_print" %>
