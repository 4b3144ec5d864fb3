using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using GarmeliaServer;
using Microsoft.AspNetCore.Builder;
using SylaTia.Models;
using SylaTia.Services;
using SylaTia.Utils;
using SylaTia.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SylaTia.Tests
{
    /// <summary>
    /// Each test gets a fresh stand-in server on the same loopback port (GarmeliaAPI reads the
    /// address once) and the app signed out with an empty store.
    /// </summary>
    public abstract class ServerTest : IDisposable
    {
        private static readonly string Server = "http://127.0.0.1:" + FreePort();
        private static WebApplication m_App;

        [ModuleInitializer]
        internal static void PointAppAtServer()
        {
            Environment.SetEnvironmentVariable("GARMELIA_SERVER", Server);
        }

        protected ServerTest()
        {
            if (m_App != null)
            {
                m_App.StopAsync().Wait();
                m_App.DisposeAsync().AsTask().Wait();
            }
            m_App = GarmeliaServerApp.Create(new[] { "--urls", Server });
            m_App.StartAsync().Wait();
            SignOut();
        }

        public void Dispose()
        {
            SignOut();
        }

        protected static void SignOut()
        {
            DBSDataServices.Instance.Logout();
            try
            {
                TimelineViewModel.ClearInstance();
            }
            catch (NullReferenceException)
            {
                // no instance was made
            }
        }

        protected static void StopServer()
        {
            m_App.StopAsync().Wait();
        }

        /// <summary>
        /// Signs in as LoginView does and waits for LoggedIn.
        /// </summary>
        protected static ResponseReceivedEventArgs SignIn(string username, string password)
        {
            ResponseReceivedEventArgs result = null;
            var done = new ManualResetEventSlim();
            EventHandler<ResponseReceivedEventArgs> handler = (s, e) => { result = e; done.Set(); };
            DBSDataServices.Instance.LoggedIn += handler;
            DBSDataServices.Instance.Login(username, password);
            Assert.True(done.Wait(10000), "no LoggedIn");
            DBSDataServices.Instance.LoggedIn -= handler;
            return result;
        }

        /// <summary>
        /// Another user's token, for acting as them through the services while the app stays
        /// signed in as its own user.
        /// </summary>
        protected static Token TokenOf(string username, string password)
        {
            string body = null;
            Run(done => HttpHelper.CreateHttpRequest(string.Format(GarmeliaAPI.LoginUrl, "k", "s", username, password), HttpMethod.Post)
                .BeginRequest((s, e) => { body = e.Result; done(); }));
            return body.Deserialize<Token>();
        }

        protected static TimelineServices As(Token token)
        {
            return new TimelineServices(token, token.GarmeliaUserId);
        }

        protected static void Comment(Token token, ulong statusId, string text)
        {
            Run(done => As(token).CreateComment(statusId, text, e => done()));
        }

        protected static void Post(Token token, string text)
        {
            Error error = null;
            Run(done => As(token).Create(text, e => { error = e; done(); }));
            Assert.Null(error);
        }

        /// <summary>
        /// The smallest JPEG header that tells its size: SOI, a baseline SOF0 and EOI.
        /// </summary>
        protected static byte[] Jpeg(int width, int height)
        {
            return new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0x00, 0x11, 0x08, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width,
                0x03, 0x01, 0x22, 0x00, 0x02, 0x11, 0x01, 0x03, 0x11, 0x01, 0xFF, 0xD9 };
        }

        protected static TimelineItem PostPhoto(Token token, string text, byte[] jpeg)
        {
            Error error = null;
            Run(done => As(token).Create(text, new System.IO.MemoryStream(jpeg), e => { error = e; done(); }));
            Assert.Null(error);
            return Newest(token);
        }

        /// <summary>
        /// The newest status of the token's user, read through the services.
        /// </summary>
        protected static TimelineItem Newest(Token token)
        {
            var timeline = As(token);
            Run(done => timeline.Load(done));
            return timeline.Items[0];
        }

        /// <summary>
        /// Starts an operation that calls back once and waits for it.
        /// </summary>
        protected static void Run(Action<Action> operation)
        {
            var done = new ManualResetEventSlim();
            operation(() => done.Set());
            Assert.True(done.Wait(10000), "no callback");
        }

        protected static void Eventually(Func<bool> condition)
        {
            Eventually(condition, 10000);
        }

        protected static void Eventually(Func<bool> condition, int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < milliseconds, "condition not met in time");
                Thread.Sleep(20);
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
