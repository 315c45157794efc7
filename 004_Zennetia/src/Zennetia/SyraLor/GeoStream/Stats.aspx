<%@ Page Language="C#" Inherits="Zennetia.SyraLor.GeoStream.Server.Stats" %><%= GetContent() %>
