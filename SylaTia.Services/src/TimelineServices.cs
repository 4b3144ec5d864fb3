/*
 * Keeps a timeline for either a home category or a single user and adds status actions such as
 * viewing, deleting, resharing, liking, posting and commenting. The list always ends with a footer
 * item added by AddFooter, and the paging properties depend on it: SinceId reads the newest
 * (first) item and UntilId skips the footer to read the last real status. Load replaces the list,
 * Refresh inserts newer items at the top and trims, and More drops the footer and appends older
 * items; all three go through the private Load, which builds the request and hands back a
 * DBSTimeline or null. Every request sends the token's headers, and results arrive through
 * callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using SylaTia.Models;
using SylaTia.Utils;
namespace SylaTia.Services {
	public class TimelineServices : JsonDataStore<TimelineItem> {
		#region private fields
		private Token m_Token;
		private string m_Category;
		private ulong m_Uid;
		/// <summary>
		/// Page size sent as "count" on home timeline requests and the length Refresh trims back
		/// to.
		/// </summary>
		private int m_Count = 20;
		#endregion
		#region properties
		/// <summary>
		/// The first item is the newest, so its Id asks the server only for newer statuses; 0 means
		/// none are held and sends no since_id.
		/// </summary>
		public ulong SinceId {
			get {
				if (this.Items.Count > 0) {
					return this.Items.First().Id;
				}
				return 0;
			}
		}
		/// <summary>
		/// Count - 2 skips the trailing footer: with 21 items (20 statuses and a footer) it returns
		/// the Id at index 19, the oldest status. ulong.MaxValue means no until_id is sent.
		/// </summary>
		private ulong UntilId {
			get {
				if (this.Items.Count > 1) {
					return this.Items[this.Items.Count - 2].Id;
				}
				return ulong.MaxValue;
			}
		}
		#endregion
		#region constructors
		public TimelineServices(Token token, ulong uid) {
			this.m_Token = token;
			this.m_Uid = uid;
		}

		/// <summary>
		/// The category becomes part of the file name, so the empty category is stored as
		/// "Timeline.json".
		/// </summary>
		public TimelineServices(Token token ,string category) : base("Timeline" + category + ".json") {
			this.m_Token = token;
			this.m_Category = category;
		}
		#endregion
		#region server operations
		public void LoadItemById(ulong id,Action<StatusPack,Visibility> callback) {
			var url = String.Format(GarmeliaAPI.StatusesId, id);
			var requestParameters = new Dictionary<string, object> {
				{ "pack" , true }
			};
			// A failed request shows a message box and passes Visibility.Collapsed, so the caller
			// can hide the view when no pack is returned.
			try {
				var httpHelper = HttpHelper.CreateHttpRequest(url, HttpMethod.Get, this.m_Token.ToHttpHeaders(), requestParameters);
				httpHelper.BeginRequest((sender, args) => {
					if (args.Error == null) {
						var statusPack = args.Result.Deserialize<StatusPack>();
						callback(statusPack, Visibility.Visible);
					} else {
						MessageBox.Show("该条我说已删除，请返回上一页");
						callback(null, Visibility.Collapsed);
					}
				});
			} catch {
				callback(null, Visibility.Collapsed);
			}
		}

		public void DeleteItemById(ulong id,Action callback) {
			var url = String.Format(GarmeliaAPI.StatusesId, id);
			var requestParameters = new Dictionary<string, object> {
				{ "pack" , true }
			};
			try {
				var httpHelper = HttpHelper.CreateHttpRequest(url, HttpMethod.Delete, this.m_Token.ToHttpHeaders(), requestParameters);
				// The callback runs only when the server reports no error.
				httpHelper.BeginRequest((sender, args) => {
					if (args.Error == null) {
						callback();
					}
				});
			} catch {
				callback();
			}
		}

		public void DeleteCommentById(ulong id, Action callback) {
			var url = String.Format(GarmeliaAPI.StatusesDeleteComment, id);
			var requestParameters = new Dictionary<string, object>{
				{ "pack",true}
			};
			try {
				var httpHelper = HttpHelper.CreateHttpRequest(url, HttpMethod.Delete, this.m_Token.ToHttpHeaders(), requestParameters);
				httpHelper.BeginRequest((sender, args) => {
					if (args.Error == null) {
						callback();
					}
				});
			} catch {
				callback();
			}
		}

		public void ReshareById(ulong id, Action<TimelineItem> callback) {
			var url = String.Format(GarmeliaAPI.StatusesIdReshare, id);
			try {
				var httpHelper = HttpHelper.CreateHttpRequest(url, HttpMethod.Post, this.m_Token.ToHttpHeaders());
				httpHelper.BeginRequest((sender, args) => {
					if (args.Error == null) {
						var newStatus = args.Result.Deserialize<TimelineItem>();
						if (callback != null) {
							callback(newStatus);
						}
					}
				});
			} catch {
				callback(null);
			}
		}

		public void LikeById(ulong id, bool like, Action callback) {
			var url = String.Format(GarmeliaAPI.StatusesIdLike, id);
			try {
				// POST sets the like and DELETE removes it on the same URL.
				var httpHelper = HttpHelper.CreateHttpRequest(url, like ? HttpMethod.Post : HttpMethod.Delete, this.m_Token.ToHttpHeaders());
				httpHelper.BeginRequest((sender, args) => {
					if (args.Error == null) {
						if (callback != null) {
							callback();
						}
					}
				});
			} catch {
				callback();
			}
		}

		/// <summary>
		/// Requests from the newest item with no bounds and replaces the whole list; a null result
		/// leaves it empty and uncommitted.
		/// </summary>
		public void Load(Action callback) {
			Load(0, ulong.MaxValue, timeline => {
				this.Items.Clear();
				if (timeline != null) {
					timeline.ForEach(this.Items.Add);
					AddFooter();
					Commit();
				}
				if (callback != null) {
					callback();
				}
			});
		}

		public void Refresh(Action callback) {
			Load(this.SinceId, ulong.MaxValue, timeline => {
				if (timeline != null) {
					// Inserting at index i keeps the newer statuses in server order ahead of the
					// existing ones.
					for (int i = 0; i < timeline.Count; i++) {
						this.Items.Insert(i, timeline[i]);
					}
					// Trims only when there are more than m_Count + 1 items: 20 statuses and a
					// footer plus 5 new gives 26, indices 25 down to 20 are removed, leaving 20
					// statuses, and a new footer makes 21. Otherwise the old footer stays at the
					// end.
					if (this.Items.Count > m_Count + 1) {
						for (int i = this.Items.Count - 1; i >= m_Count; i--) {
							this.Items.RemoveAt(i);
						}
						AddFooter();
					}
					Commit();
				}
				if (callback != null) {
					callback();
				}
			});
		}

		/// <summary>
		/// Older pages are appended in memory only; unlike Load and Refresh nothing is committed
		/// here.
		/// </summary>
		public void More(Action callback) {
			Load(0, this.UntilId, timeline => {
				if (timeline != null) {
					// Removes the footer so the older statuses follow the last real item, then
					// AddFooter puts it back at the end.
					this.Items.RemoveAt(this.Items.Count - 1);
					timeline.ForEach(this.Items.Add);
					AddFooter();
				}
				if (callback != null) {
					callback();
				}
			});
		}

		private void Load(ulong sinceId, ulong untilId, Action<DBSTimeline> callback) {
			string url;
			var parameters = new Dictionary<string, object>();
			// A user timeline is keyed by uid and sends no count or category; only the home
			// timeline uses them.
			if (this.m_Uid != 0) {
				url = string.Format(GarmeliaAPI.StatusesUserTimelineId, this.m_Uid);
			} else {
				url = GarmeliaAPI.StatusesHomeTimeline;
				if (!string.IsNullOrEmpty(this.m_Category)) {
					parameters.Add("category", this.m_Category);
				}
				parameters.Add("count", m_Count);
			}
			// 0 and ulong.MaxValue are the no-bound values, so only real bounds are added as
			// since_id or until_id.
			if (sinceId != 0) {
				parameters.Add("since_id", sinceId);
			}
			if (untilId != ulong.MaxValue) {
				parameters.Add("until_id", untilId);
			}

            try {
				var httpHelper = HttpHelper.CreateHttpRequest(url, HttpMethod.Get, this.m_Token.ToHttpHeaders(), parameters);
				httpHelper.BeginRequest((sender, args) => {
					if (args.Error == null) {
						var timeline = args.Result.Deserialize<DBSTimeline>();
						// Callers take null as failure, both for server errors and for exceptions
						// while creating the request.
						callback(timeline);
					} else {
						callback(null);
					}
				});
			} catch {
				callback(null);
			}
		}

		public void Create(string text, Action<Error> callback) {
			this.CallWebRequest(GarmeliaAPI.Statuses, HttpMethod.Post, text, null, callback);
		}

		public void Create(string text, Stream fileStream, Action<Error> callback) {
			// The multipart method carries the file stream along with the text fields.
			this.CallWebRequest(GarmeliaAPI.Statuses, HttpMethod.PostMultiPart, text, fileStream, callback);
		}

		public void CreateComment(ulong statusId, string text, Action<Error> callback) {
			var url = string.Format(GarmeliaAPI.StatusesIdComments, statusId);
			this.CallWebRequest(url, HttpMethod.Post, text, null, callback);
		}

		private void CallWebRequest(string address, HttpMethod httpMethod, string text, Stream fileStream, Action<Error> callback) {
			var parameters = new Dictionary<string, object>();
			parameters.Add("source", ApplicationConfiguration.GarmeliaAPIKey);
			parameters.Add("text", text);
			try {
				// The callback receives args.Error, so null means the post succeeded; exceptions
				// are wrapped into an Error carrying their message.
				var httpHelper = HttpHelper.CreateHttpRequest(address, httpMethod, this.m_Token.ToHttpHeaders(), parameters, fileStream);
				httpHelper.BeginRequest((sender, args) => {
					if (callback != null) {
						callback(args.Error);
					}
				});
			} catch (Exception ex) {
				if (callback != null) {
					callback(new Error { Message = ex.Message });
				}
			}
		}
		#endregion
		private void AddFooter() {
			// Marker item with IsFooter set, which the paging code expects at the end of the list.
			this.Items.Add(new TimelineItem() { IsFooter = true });
		}
	}
}
