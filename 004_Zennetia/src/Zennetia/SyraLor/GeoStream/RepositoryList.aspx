<%@ Page Language="C#" Inherits="Zennetia.SyraLor.GeoStream.Server.RepositoryList" %><%= GetRepositories() %>
