<%@ Page Language="C#" Inherits="Zennetia.SyraLor.GeoStream.Server.LiveStats" %>
<html><head><%= GetMeta() %><title>Live Stats</title></head><body><%= GetContent() %></body></html>
