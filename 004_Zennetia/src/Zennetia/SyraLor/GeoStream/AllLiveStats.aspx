<%@ Page Language="C#" Inherits="Zennetia.SyraLor.GeoStream.Server.AllLiveStats" %>
<html><head><title>All Live Stats</title></head><body><%= GetContent() %></body></html>
