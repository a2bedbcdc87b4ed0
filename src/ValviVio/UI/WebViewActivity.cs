/*
 * Serves as a base for screens that show a page in a WebView and let the page drive native
 * features. Navigation is intercepted: "rpc:" URLs become commands parsed into a dictionary, and
 * external URLs go to another app unless a subclass claims them. Asset MP3 links and the "play"
 * command start an audio player whose controls appear over the WebView, and other asset URLs may
 * be taken by a subclass. Subclasses tune the screen through the virtual properties, and the
 * activity lifecycle stops, prepares and releases the one current player.
 */
using System;
using System.Collections.Generic;
using Blendwerk;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Content.PM;

using Java.Lang;
namespace ValviVio.UI
{
    [Activity(ConfigurationChanges = ConfigChanges.Orientation)]
    public class WebViewActivity : BaseActivity, MediaController.IMediaPlayerControl
    {
        /// <summary>
        /// Set in OnCreate from the layout given by LayoutId, which must contain a BlendwerkWebView
        /// with the webView id. Subclasses reach the view through this field.
        /// </summary>
        protected BlendwerkWebView webView;

        /// <summary>
        /// Created on the first playback request and anchored to the WebView. It stays null until
        /// then, and again after a failed load, so taps on the page do not toggle controls while it
        /// is null.
        /// </summary>
        private MediaController mediaController;
        private MediaPlayer mediaPlayer;
        private AndroidTimer mediaPlayerTimer;

        /// <summary>
        /// Start page for subclasses. A "Url" intent extra takes precedence, and when neither is
        /// set the WebView stays empty.
        /// </summary>
        public virtual string Url
        {
            get
            {
                return null;
            }
        }

        public virtual int LayoutId
        {
            get
            {
                return Resource.Layout.webview;
            }
        }

        public virtual bool ShowOptionsMenu
        {
            get
            {
                return false;
            }
        }

        public virtual bool SelectionEnabled
        {
            get
            {
                return false;
            }
        }

        public virtual bool AutoUpdateTitle
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// When set before playback starts, the page receives the playback position through the
        /// Player_SetCurrentTime JavaScript function.
        /// </summary>
        public bool EnableMediaPlayerJavaScriptEvents
        {
            get;
            set;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(LayoutId);

            webView = FindViewById<BlendwerkWebView>(Resource.Id.webView);
            webView.SetWebChromeClient(new BlendwerkWebChromeClient(this));
            webView.SetWebViewClient(new BlendwerkWebViewClient(this));
            webView.ScrollBarStyle = ScrollbarStyles.InsideOverlay;

            webView.Settings.JavaScriptEnabled = true;

            webView.Touch += OnWebViewTouch;

            if (!SelectionEnabled)
            {
                // With selection disabled, long presses are consumed and turned off, so they do
                // nothing in the WebView.
                webView.LongClick += (o, e) => e.Handled = true;
                webView.LongClickable = false;
            }
            
            var url = Intent.GetStringExtra("Url") ?? Url;
            if (!string.IsNullOrEmpty(url))
            {
                webView.LoadUrl(url);
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Returning true without calling the base skips the base menu setup on screens that
            // hide the options menu.
            if (!this.ShowOptionsMenu)
                return true;

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && this.webView.CanGoBack())
            {
                this.webView.GoBack();
                return true;
            }
            return base.OnKeyDown(keyCode, e);
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (mediaPlayer != null)
            {
                // Playback is stopped rather than paused, so the player must be prepared again
                // before it can be restarted; OnResume does this.
                mediaPlayer.Stop();
            }

            if (mediaPlayerTimer != null)
            {
                mediaPlayerTimer.Stop();
            }
        }

        /// <summary>
        /// Brings a player that OnPause stopped back to the prepared state. On the first resume no
        /// player exists yet, so nothing happens.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            if (mediaPlayer != null)
            {
                mediaPlayer.Prepare();
            }
        }

        /// <summary>
        /// Release frees the player's native resources once the activity is gone.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (mediaPlayer != null)
            {
                mediaPlayer.Release();
            }
        }

        private class BlendwerkWebViewClient : WebViewClient
        {
            private WebViewActivity context;

            public BlendwerkWebViewClient(WebViewActivity context)
            {
                this.context = context;
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                // Gives the activity, and any subclass override, a hook after each page load.
                context.OnPageFinished(url);
            }

            /*
             * rpc:share?text=test
             * rpc:play?url=file%253A%252F%252F%252Fandroid_asset%252FData%252FMarker%252FArch%252F01.mp3
             * 
             * file:///android_asset/Data/Main/data.js 
             * file:///android_asset/Data/Lex/index.html 
             * http://www.google.de 
             */
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                // An rpc: URL never reaches the WebView: the command is handled natively and the
                // navigation is cancelled.
                if (url.StartsWith("rpc:"))
                {
                    context.OnRpcRequest(url);
                    return true;
                }

                if (!url.StartsWith("file:"))
                {
                    // When OnExternalRequest returns false, the URL opens in another app. When it
                    // returns true, the URL is left to the base WebViewClient, so the WebView
                    // itself decides.
                    if (!context.OnExternalRequest(url))
                    {
                        // Open in browser
                        var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                        this.context.StartActivity(intent);
                        return true;
                    }
                    else
                    {
                        return base.ShouldOverrideUrlLoading(view, url);
                    }
                }

                // Only file: URLs get this far. One that is not an asset URL yields null and falls
                // through to normal loading.
                var path = BlendwerkWebView.GetPathFromAssetUrl(url);
                if (path != null)
                {
                    // MP3 assets are played natively instead of being navigated to.
                    if (path.EndsWith(".mp3"))
                    {
                        context.OnMediaRequest(path);
                        return true;
                    }
                    else
                    {
                        bool handled = context.OnAssetRequest(path);
                        if (handled) return true;
                    }
                }
                
                return base.ShouldOverrideUrlLoading(view, url);
            }
        }

        private class BlendwerkWebChromeClient : WebChromeClient
        {
            private WebViewActivity context;

            public BlendwerkWebChromeClient(WebViewActivity context)
            {
                this.context = context;
            }

            public override void OnReceivedTitle(WebView view, string title)
            {
                base.OnReceivedTitle(view, title);
                // Sets the title as soon as the page reports one, and OnPageFinished sets it again
                // from the loaded page; a null title becomes empty.
                if (this.context.AutoUpdateTitle)
                {
                    this.context.Title = title ?? string.Empty;
                }
            }
        }

        protected virtual void OnPageFinished(string url)
        {
            if (this.AutoUpdateTitle)
            {
                this.Title = this.webView.Title ?? string.Empty;
            }
        }

        protected virtual void OnRpcRequest(string url)
        {
            // System.Uri splits "rpc:share?text=test" into AbsolutePath "share" and Query
            // "?text=test".
            Uri uri = new Uri(url);
            OnRpcRequest(uri.AbsolutePath, uri.Query);
        }

        protected virtual void OnRpcRequest(string command, string args)
        {
            // A command without arguments is still dispatched, with an empty dictionary.
            if (string.IsNullOrWhiteSpace(args))
            {
                OnRpcRequest(command, new Dictionary<string, string>());
                return;
            }
            Dictionary<string, string> dict = new Dictionary<string, string>();
            if(args.StartsWith("?"))
            {
                args = args.Substring(1);
            }

            // Splits "a=1&&b=2" into "a=1" and "b=2". A pair counts only when it has exactly one
            // key and one value, so "c=" and "d=1=2" are dropped. A repeated key keeps its last
            // value, and values are kept as they stand, without decoding.
            var pairs = args.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var pair in pairs)
            {
                var keyValue = pair.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                if (keyValue.Length == 2)
                {
                    dict[keyValue[0]] = keyValue[1];
                }
            }
            OnRpcRequest(command, dict);
        }

        protected virtual void OnRpcRequest(string command, IDictionary<string, string> args)
        {
            // The play command needs a "url" argument, because the dictionary indexer throws when
            // that key is missing. A value that is not an asset URL is ignored.
            if (command == "play")
            {
                string assetPath = BlendwerkWebView.GetPathFromAssetUrl(args["url"]);
                if (assetPath != null)
                {
                    CreatePlayer(assetPath);
                }
            }
        }

        // Return false if the default behaviour should apply
        protected virtual bool OnAssetRequest(string fileName)
        {            
            return false;
        }

        // Return false if the default behaviour should apply
        protected virtual bool OnExternalRequest(string url)
        {
            return false;
        }

        /// <summary>
        /// A tap is a Down followed by an Up within 10 pixels on both axes. Down at (100, 200) and
        /// Up at (105, 208) toggles the controls and consumes the event, while a drag is left to
        /// the WebView for scrolling.
        /// </summary>
        protected virtual void OnWebViewTouch(object sender, View.TouchEventArgs e)
        {
            // The event stays unhandled unless a tap toggles the controls.
            e.Handled = false;
            if (this.mediaController == null)
            {
                return;
            }
            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                    lastX = e.Event.GetX();
                    lastY = e.Event.GetY();
                    break;
                case MotionEventActions.Up:
                    // If action = touch
                    if (System.Math.Abs(lastX - e.Event.GetX()) < 10f && System.Math.Abs(lastY -  e.Event.GetY()) < 10f)
                    {
                        if (this.mediaController.IsShowing)
                        {
                            this.mediaController.Hide();
                        }
                        else
                        {
                            this.mediaController.Show();
                        }
                        e.Handled = true;
                    }
                    break;
            }
        }
        
        protected virtual void OnMediaRequest(string fileName)
        {
            CreatePlayer(fileName);
        }

        private void CreatePlayer(string fileName)
        {
            // The controller is made once and kept across tracks; it is recreated only after a
            // failed load has dropped it.
            if(mediaController == null)
            {
                this.mediaController = new MediaController(this);
                this.mediaController.SetAnchorView(webView);
            }

            // The previous player and its timer are stopped and released before a new one
            // replaces them.
            if (mediaPlayer != null)
            {
                mediaPlayer.Stop();
                mediaPlayer.Release();
            }

            if (mediaPlayerTimer != null)
            {
                mediaPlayerTimer.Stop();
            }

            try
            {
                // fileName is a path inside the app's assets. OpenFd gives a descriptor range into
                // the package, so the player is given the offset and length of just this file.
                var afd = this.Assets.OpenFd(fileName);
                this.mediaPlayer = new MediaPlayer();
                this.mediaPlayer.SetDataSource(afd.FileDescriptor, afd.StartOffset, afd.Length);
                // The descriptor is closed once the player has its data source.
                afd.Close();
                    
                // Prepare is synchronous, so the player is ready before the controls are attached
                // to it.
                this.mediaPlayer.Prepare();
                this.mediaController.SetMediaPlayer(this);
                // A timeout of 0 keeps the controls shown until a tap or another call hides them.
                this.mediaController.Show(0);

                this.SetupPlayerEvents();  
            }
            catch (System.Exception e)
            {
                Console.WriteLine("Could not open {0} due to {1}", fileName, e.GetType());
                // Without a prepared player the controls have nothing to play.
                this.mediaPlayer = null;
                this.mediaController.Hide();
                this.mediaController = null;
            }
        }

        private void SetupPlayerEvents()
        {
            if (this.EnableMediaPlayerJavaScriptEvents)
            {
                int last = -1;
                // Polls every 250 ms and calls the page only when the position changed, so a
                // paused player sends nothing. CreatePlayer stops the previous player's timer.
                this.mediaPlayerTimer = new AndroidTimer(250, () =>
                {
                    var current = this.mediaPlayer.CurrentPosition;
                    if(last != current)
                    {
                        last = current;
                        // Formatting with the invariant culture keeps locale-specific separators
                        // out of the script. A position unchanged across ticks, such as 4000 then
                        // 4000, sends Player_SetCurrentTime(4000) only once.
                        this.webView.ExecuteJavascript(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Player_SetCurrentTime({0});", current));
                    }
                });
                this.mediaPlayerTimer.Start();       
            }
        }

        #region MediaPlayer control
        /// <summary>
        /// The controls are told that every action is allowed. The members below act on the current
        /// mediaPlayer, which is set before SetMediaPlayer hands this activity to the controller.
        /// </summary>
        bool MediaController.IMediaPlayerControl.CanPause()
        {
            return true;
        }

        bool MediaController.IMediaPlayerControl.CanSeekBackward()
        {
            return true;
        }

        bool MediaController.IMediaPlayerControl.CanSeekForward()
        {
            return true;
        }

        void MediaController.IMediaPlayerControl.Pause()
        {
            this.mediaPlayer.Pause();
        }

        void MediaController.IMediaPlayerControl.SeekTo(int pos)
        {
            this.mediaPlayer.SeekTo(pos);
        }

        void MediaController.IMediaPlayerControl.Start()
        {
            this.mediaPlayer.Start();
        }

        /// <summary>
        /// The player is reported as fully buffered, since assets are local.
        /// </summary>
        int MediaController.IMediaPlayerControl.BufferPercentage
        {
            get
            {
                return 100;
            }
        }

        int MediaController.IMediaPlayerControl.CurrentPosition
        {
            get
            {
                return this.mediaPlayer.CurrentPosition;
            }
        }

        int MediaController.IMediaPlayerControl.Duration
        {
            get
            {
                return this.mediaPlayer.Duration;
            }
        }

        bool MediaController.IMediaPlayerControl.IsPlaying
        {
            get
            {
                return this.mediaPlayer.IsPlaying;
            }
        }

        int MediaController.IMediaPlayerControl.AudioSessionId
        {
            get
            {
                return this.mediaPlayer.AudioSessionId;
            }
        }
        #endregion

        /// <summary>
        /// Holds the touch-down coordinates between the Down and Up events of OnWebViewTouch.
        /// </summary>
        private float lastX, lastY;
    }
}
