using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.ServerCluster.CustomException;

namespace PELDEBEX.Library.ChannelLibrary
{
    /// <summary>
    /// A .NET Remoting channel reached by URLs of its own scheme (gsync://host:port/x.rem) that hands the calls
    /// on to a framework channel of another scheme (tcp://, http://), binary formatted both ways.
    /// </summary>
    public abstract class SchemeChannel : IChannelSender, IChannelReceiver
    {
        private readonly string m_scheme;
        private readonly string m_innerScheme;
        private readonly IChannelSender m_inner;

        protected SchemeChannel(string scheme, string innerScheme, IChannelSender inner)
        {
            m_scheme = scheme;
            m_innerScheme = innerScheme;
            m_inner = inner;
        }

        /// <summary>The properties of the inner channel: client only without bindTo, else listening on bindTo:port.</summary>
        protected static IDictionary Properties(string name, string bindTo, int port)
        {
            IDictionary properties = new Hashtable { { "name", name } };
            if (bindTo != null)
            {
                properties["bindTo"] = bindTo;
                properties["machineName"] = bindTo;
                properties["port"] = port;
            }
            return properties;
        }

        protected static IServerChannelSinkProvider ServerSinks(string bindTo)
        {
            return bindTo == null ? null : new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
        }

        protected static IClientChannelSinkProvider ClientSinks()
        {
            return new BinaryClientFormatterSinkProvider();
        }

        public string ChannelName { get { return m_scheme; } }
        public int ChannelPriority { get { return 1; } }
        public object ChannelData { get { return (m_inner as IChannelReceiver)?.ChannelData; } }

        private string ToInner(string url)
        {
            return url != null && url.StartsWith(m_scheme + "://", StringComparison.OrdinalIgnoreCase)
                ? m_innerScheme + url.Substring(m_scheme.Length) : null;
        }

        public string Parse(string url, out string objectURI)
        {
            objectURI = null;
            string inner = ToInner(url) == null ? null : m_inner.Parse(ToInner(url), out objectURI);
            return inner == null ? null : m_scheme + inner.Substring(m_innerScheme.Length);
        }

        public IMessageSink CreateMessageSink(string url, object remoteChannelData, out string objectURI)
        {
            objectURI = null;
            if (url == null)
                return remoteChannelData == null ? null : m_inner.CreateMessageSink(null, remoteChannelData, out objectURI);
            string inner = ToInner(url);
            IMessageSink sink = inner == null ? null : m_inner.CreateMessageSink(inner, null, out objectURI);
            return sink == null ? null : new UrlSink(sink, inner);
        }

        public string[] GetUrlsForUri(string objectURI)
        {
            return ((IChannelReceiver)m_inner).GetUrlsForUri(objectURI);
        }

        public void StartListening(object data) { (m_inner as IChannelReceiver)?.StartListening(data); }
        public void StopListening(object data) { (m_inner as IChannelReceiver)?.StopListening(data); }

        /// <summary>Sends each call with the URL of the inner scheme, the one the far end knows.</summary>
        private class UrlSink : IMessageSink
        {
            private readonly IMessageSink m_next;
            private readonly string m_url;

            public UrlSink(IMessageSink next, string url) { m_next = next; m_url = url; }

            public IMessageSink NextSink { get { return m_next; } }

            public IMessage SyncProcessMessage(IMessage msg)
            {
                msg.Properties["__Uri"] = m_url;
                return m_next.SyncProcessMessage(msg);
            }

            public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
            {
                msg.Properties["__Uri"] = m_url;
                return m_next.AsyncProcessMessage(msg, replySink);
            }
        }
    }

    /// <summary>The "gsync" channel: gsync://host:port over TCP.</summary>
    public class GsyncChannel : SchemeChannel
    {
        /// <summary>Client only.</summary>
        public GsyncChannel() : this(null, 0) { }

        /// <summary>Also listens on bindTo:port.</summary>
        public GsyncChannel(string bindTo, int port)
            : base("gsync", "tcp", new TcpChannel(Properties("gsync", bindTo, port), ClientSinks(), ServerSinks(bindTo))) { }
    }

    /// <summary>The "ghttp" channel: ghttp://host:port over HTTP.</summary>
    public class GhttpChannel : SchemeChannel
    {
        public GhttpChannel() : this(null, 0) { }

        public GhttpChannel(string bindTo, int port)
            : base("ghttp", "http", new HttpChannel(Properties("ghttp", bindTo, port), ClientSinks(), ServerSinks(bindTo))) { }
    }

    /// <summary>
    /// Query results too large for one remoting reply: the server writes them to a file and throws a
    /// LargeQueryException naming it; the client downloads the file (/largequery.rem) and reads it back.
    /// </summary>
    public static class LargeQuery
    {
        /// <summary>The most items returned directly.</summary>
        public const int MaxCustomListCount = 50000;

        private static readonly Lazy<string> m_folder = new Lazy<string>(Disk.GetTempFolder);

        public static void HandleCustomList<T>(IList<T> list)
        {
            if (list == null || list.Count <= MaxCustomListCount)
                return;
            string file = Path.Combine(m_folder.Value, Guid.NewGuid().ToString("N") + ".lq");
            using (FileStream stream = File.Create(file))
                new BinaryFormatter().Serialize(stream, new List<T>(list));
            throw new LargeQueryException(file);
        }

        /// <summary>Reads a downloaded result file (and deletes it).</summary>
        public static IList<T> CustomDeserialize<T>(string file)
        {
            try
            {
                using (FileStream stream = File.OpenRead(file))
                    return (IList<T>)new BinaryFormatter().Deserialize(stream);
            }
            finally
            {
                Disk.SafeDelete(file);
            }
        }
    }
}
