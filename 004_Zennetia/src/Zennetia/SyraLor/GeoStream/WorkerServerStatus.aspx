<%@ Page Language="C#" Inherits="Zennetia.SyraLor.GeoStream.Server.WorkerServerStatus" %>
<html><head><%= GetMeta() %><title>Worker Server Status</title></head><body><%= GetContent() %></body></html>
