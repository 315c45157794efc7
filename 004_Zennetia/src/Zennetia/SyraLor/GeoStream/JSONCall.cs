/*
 * Sends a named method call with its arguments to a URI through an IWebDownloader, tagging the
 * request with the repository's current data set names. Invoke passes references to the pending
 * request and the abort flag to AttemptRequestWithLock, so Abort can set the flag and abort the
 * request stored there. MultiCall reuses Invoke and converts its object array result into
 * JSONResponse entries.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Internal;
using System.Net;
using System.Net.Cache;
using System.IO.Compression;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Repositories;
using Support;


namespace Zennetia.SyraLor.GeoStream
{
    [Unobfuscated]
    internal class JSONCall 
    {
        IWebDownloader m_servers;
        string uri;

        HttpWebRequest m_pendingRequest;
        bool m_abort;

        public JSONCall(string uri)
        {
            this.uri = uri;
        }

        public JSONCall(string uri, IWebDownloader servers)
        {
            this.uri = uri;
            m_servers = servers;
        }

        public object Invoke(GeoStreamRepository repos, string method, GeoStreamMode gsMode, object[] args)
        {
            SyraLorLicense.CheckCanUseGeoStreamClient();
            // A downloader given to the constructor wins; otherwise the repository's Servers is
            // taken on first use and kept.
            if (m_servers == null)
            {
                m_servers = repos.Servers;
            }

            JSONRequest request = CreateMethodInvocation(method, args);
            request.datasets = repos.CurrentDataSetNames;
            
            return m_servers.AttemptRequestWithLock(
                uri,
                request,
                gsMode,
                ref m_pendingRequest,
                ref m_abort
                );
        }

        public JSONResponse[] MultiCall(GeoStreamRepository repos, GeoStreamMode gsMode, object[] calls)
        {
            var retVal = Invoke(repos, "MultiCall", gsMode, calls);
            // The result must be an object array whose elements are all JSONResponse; Array.CopyTo
            // throws InvalidCastException otherwise.
            var ret = new JSONResponse[((object[])retVal).Length];
            ((object[])retVal).CopyTo(ret, 0);
            return ret;
        }

        public static JSONRequest CreateMethodInvocation(string method, object[] args)
        {
            // Every request built here has id 0.
            return new JSONRequest(method, args, 0);
        }

        public void Abort()
        {
            // m_servers must already be set, by the two-argument constructor or an earlier Invoke,
            // because it supplies the lock object.
            lock (m_servers.SyncRoot)
            {
                m_abort = true;
                if (m_pendingRequest != null)
                {
                    m_pendingRequest.Abort();
                    // Clearing the field means a later Abort finds no request left to abort.
                    m_pendingRequest = null;
                }
            }
        }
    }
}
