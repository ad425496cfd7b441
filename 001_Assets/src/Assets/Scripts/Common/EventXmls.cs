/*
 * Downloads event XML tables from a server, saves each one to the persistent data folder and
 * caches its DATA/ACTIVE nodes by file name. Static helpers then turn those nodes into reward,
 * pay, package, crystal-event and mail data. A full refresh walks the FileName list one file at a
 * time. The static UpdateXml passes the current file to the scene instance reached through
 * References.Inst.eventXmls, and its coroutine calls OnCompleteUpdateXml, which advances the
 * shared cachingIndex and either requests the next file or fires the stored callbacks. The static
 * version helpers read versionXml, so GetVersionList must run before them.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using static Fensanix.Util;

namespace Torvaria
{

	public class EventXmls : MonoBehaviour
	{
		/// <summary>
		/// DownloadTime takes the gamer data's nowTime once every file of a full refresh has
		/// arrived. UpdateTime starts equal to it and is moved forward by the hourly check in
		/// UpdateAllXml(double).
		/// </summary>
		public static double DownloadTime;
		public static double UpdateTime;

		/// <summary>
		/// Files fetched by a full refresh, in the order GetAll returns them, which is also the
		/// order cachingIndex walks.
		/// </summary>
		public struct FileName
		{
			#region open_package_data
			public static readonly string open_package_data = "open_package_data.xml";
			#endregion
			#region star_reward
			public static readonly string chapter_reward_star = "chapter_reward_star.xml";
			#endregion
			#region month pay
			public static readonly string month_pay = "month_pay.xml";
			#endregion
			#region crystalevent
			public static readonly string crystal_double_event = "crystal_double_event.xml";
			#endregion
			#region server_open_rollbook
			public static readonly string server_open_rollbook = "server_open_rollbook.xml";
			#endregion

			public static string[] GetAll()
			{
				return new string[]{ open_package_data, chapter_reward_star, month_pay, crystal_double_event, server_open_rollbook};
			}
		}

		public struct UpdateFileName
		{			
			public static readonly string open_event_data = "open_event_data.xml";
	
			public static string[] GetAll()
			{
				return new string[]{ open_event_data};
			}
		}

		
		/// <summary>
		/// Static state shared by the chained download: the file list, the index of the file in
		/// flight and the callbacks fired once the last file arrives. versionXml is only filled by
		/// GetVersionList.
		/// </summary>
		private static XmlNodeList versionXml;
		private static string[] downloadFileNames;
		private static int cachingIndex;
		private static BaseDelegateParams eventOnCompleteCaching;
		private static BaseDelegateParams eventOnDownLoad;
		private static BaseDelegate eventOnUpdate;
		private static object[] eventOnCompleteCachingParams;

		// test url
		public static string testURL = Torvaria.Net.Config.localServer + "/table/";	

		public static string cdnURL = "http://cdn.example/table/";
		public static string versionUrl = string.Empty;

		public static readonly string EVENT_NAME = "EVENT";

		private static readonly string ATTR_ID = "ID";

		public static readonly string VERSION = "VERSION";
		public static readonly string NN_SUB = "SUB";
		public static readonly string NN_SLOT = "SLOT";
		
		/// <summary>
		/// Per-instance cache keyed by file name, holding each file's DATA/ACTIVE nodes. An entry
		/// is replaced, not removed, when its file is downloaded again or first read from disk.
		/// </summary>
		private Dictionary<string, XmlNodeList> cachedDatas = new Dictionary<string, XmlNodeList>();		

		// Coroutine 에서는 text 에 로컬에 저장
		IEnumerator CoroutineUpdateXml(string _file, BaseDelegateParams _complete)
		{
			// Fetches from testURL. On success the completion callback receives the file name as
			// its only parameter.
			WWW www = new WWW( testURL+ _file);
			yield return www;

			if(www.error == null)
			{
				XmlDocument doc = new XmlDocument();
				// Clearing the resolver keeps the parser from fetching external DTDs or entities
				// named in the downloaded text.
				doc.XmlResolver = null;
				// Trim drops whitespace before the XML declaration, which LoadXml would otherwise
				// reject.
				doc.LoadXml(www.text.Trim());
				// This saved copy is what GetXml reads on later runs before it falls back to
				// downloading.
				doc.Save( Application.persistentDataPath+ "/"+ _file);

				UpdateCachedData(_file, doc);

				_complete(_file);
			}
			else
			{
				NetworkProcessor.Inst.EndWaitNetworkLoading();
				// Retry choice: when this download belongs to the chained full refresh, the retry
				// restarts the whole FileName list from index 0 through OkUpdataXml. Any other
				// caller gets a retry of just this file with the same callback. The comparison
				// matches because both sides wrap the same static method.
				BaseDelegateParams onRetry = OkUpdataXml;
				if(_complete != (BaseDelegateParams)OnCompleteUpdateXml)
				{
					onRetry = delegate(object[] _p) { UpdateXml(_file, _complete); };
				}
				References.Inst.sysMsgUI.Show(StringTable.Get("$$ERR_NETWORK"), onRetry);
				yield break;
			}
		}

		void OkUpdataXml(params object[] _params)
		{
			// Reopens the loading indicator that was closed when the error was shown, then
			// rebuilds the chain from the first file. The callbacks stored by UpdateAllXml stay in
			// place.
			NetworkProcessor.Inst.StartWaitNetworkLoading();
			cachingIndex = 0;
			UpdateXml(EventXmls.FileName.GetAll());
		}

		IEnumerator CoroutineUpdateXml(string _file, string _url, BaseDelegate _complete)
		{
			// Unlike the other overload, this one opens and closes the loading indicator itself
			// and calls _complete on both success and failure. On failure the disk copy and the
			// cache keep their previous contents.
			NetworkProcessor.Inst.StartWaitNetworkLoading();
			WWW www = new WWW( _url+ _file);

			yield return www;

			if(www.error == null)
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(www.text.Trim());
				doc.Save( Application.persistentDataPath+ "/"+ _file);

				UpdateCachedData(_file, doc);

				if(_complete != null)
				{
					_complete();
				}
				NetworkProcessor.Inst.EndWaitNetworkLoading();
			}
			else
			{
				NetworkProcessor.Inst.EndWaitNetworkLoading();
				
				if(_complete != null)
				{
					_complete();
				}
				
				yield break;
			}
		}

		void OkUpdataFailXml(params object[] _params)
		{
			string _url = _params[0] as string;
			string _file = _params[1] as string;
			BaseDelegate _complete = _params[3] as BaseDelegate;

			NetworkProcessor.Inst.StartWaitNetworkLoading();
			cachingIndex = 0;
			UpdateXml(_file, _url, _complete);
		}

		private XmlNodeList GetEventList(XmlDocument _doc)
		{
			return _doc.SelectNodes("DATA/ACTIVE/EVENT");
		}

		private XmlNodeList GetStarList(XmlDocument _doc)
		{
			return _doc.SelectNodes("DATA/ACTIVE");
		}

		/// <summary>
		/// Must run before IsDailyBonusOpen and IsApkVersion, which return false while versionXml
		/// is null or empty.
		/// </summary>
		public static void GetVersionList(XmlDocument _doc)
		{
			versionXml = _doc.SelectNodes("DATA/ACTIVE");
		}

		private void UpdateCachedData(string _file, XmlDocument _doc)
		{
			// Every cached file stores the DATA/ACTIVE nodes from this query, so the lookups below
			// step into EVENT children themselves.
			XmlNodeList currentData = GetStarList(_doc);
			if(cachedDatas.ContainsKey(_file))
			{
				cachedDatas[_file] = currentData;
			}
			else
			{
				cachedDatas.Add(_file, currentData);
			}
		}

		public void UpdateXml(string _file, BaseDelegateParams _complete)
		{
			StartCoroutine(CoroutineUpdateXml(_file, _complete));
		}

		public void UpdateXml(string _file, string _url, BaseDelegate _complete)
		{
			StartCoroutine(CoroutineUpdateXml(_file, _url, _complete));
		}

		private XmlNode GetNodeByID(XmlNodeList _list, int _id)
		{

			// Linear search that returns the first node whose ID attribute parses to _id, or null.
			// A node without an ID attribute throws.
			foreach(XmlNode node in _list)
			{
				if(int.Parse(node.Attributes[ATTR_ID].Value) != _id) continue;

				return node;
			}
			
			return null;
		}
		public void GetXml(string _file, BaseDelegateParams _onCompleteGetXml)
		{
			// Lookup order is the memory cache, then the saved file under persistentDataPath, then
			// a network download. In the download case the callback runs later from the coroutine;
			// otherwise it runs before this method returns.
			if (!cachedDatas.ContainsKey(_file))
			{
				if(!File.Exists( Application.persistentDataPath+ "/"+ _file))
				{
					this.UpdateXml(_file, _onCompleteGetXml);
					return;
				}
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load( Application.persistentDataPath+ "/"+ _file);
				UpdateCachedData(_file, doc);
			}
			
			_onCompleteGetXml(_file);
		}

		public XmlNode GetEventNode(string _file)
		{
			if(!cachedDatas.ContainsKey(_file))
			{
				return null;
			}

			// Returns the file's first ACTIVE node, or null when the cached list is empty.
			return cachedDatas[_file].Item(0);
		}

		public XmlNode GetEventNode(int _id)
		{
			// Searches the EVENT children of every cached ACTIVE node across all files and returns
			// the first one with a matching ID. If two files share an ID, which match is returned
			// depends on the dictionary's enumeration order.
			foreach(KeyValuePair<string, XmlNodeList> list in cachedDatas)
			{
				foreach(XmlNode nodes in list.Value)
				{
					XmlNodeList eventNodes = nodes.SelectNodes(EVENT_NAME);
					foreach(XmlNode eventNode in eventNodes)
					{
						if(eventNode.Name != EVENT_NAME) continue;
						if(int.Parse(eventNode.Attributes[ATTR_ID].Value) != _id) continue;

						return eventNode;
					}
				}
			}
			
			return null;
		}

		public bool IsFileNameByEventID( string _FileName, int _id)
		{
			   
			// Only the first EVENT under the file's first ACTIVE node is compared. The lookup goes
			// through the shared instance in References rather than this one.
			XmlNode xmlNode = References.Inst.eventXmls.GetEventNode( _FileName);
			if( xmlNode == null)
			{
				return false;
			}

			XmlNode eventNode = xmlNode.SelectSingleNode(EVENT_NAME);
			if( eventNode == null)
			{
				return false;
			}

			if( int.Parse(eventNode.Attributes[ATTR_ID].Value) == _id)
			{
				return true;
			}

			return false;
		}

		public string GetFileNameByEventID(int _id)
		{
			// Same search as GetEventNode(int), but returns the owning file name. An ID that is
			// not found yields string.Empty.
			foreach(KeyValuePair<string, XmlNodeList> list in cachedDatas)
			{
				foreach(XmlNode nodes in list.Value)
				{
					XmlNodeList eventNodes = nodes.SelectNodes(EVENT_NAME);
					foreach(XmlNode eventNode in eventNodes)
					{
						if(eventNode.Name != EVENT_NAME) continue;
						if(int.Parse(eventNode.Attributes[ATTR_ID].Value) != _id) continue;

						return list.Key;
					}
				}
			}
			
			return string.Empty;
		}

		public static int GetID(XmlNode _node)
		{
			return int.Parse(_node.Attributes[ATTR_ID].Value);
		}

		public static XmlNodeList SelectNodes(XmlNode _target, string _node, string _attribute, string _attrValue)
		{
			// Builds an XPath attribute filter; for example ("REWARD", "NO", "1") gives
			// "REWARD[@NO='1']".
			return _target.SelectNodes(_node + "[@"+_attribute+"='"+_attrValue + "']");
		}
		
		public XmlNodeList GetChildren(XmlNode _parent, string _nodeName)
		{
			return _parent.SelectNodes(_nodeName);
		}
		
		public XmlNodeList GetChildren(XmlNode _parent, string _nodeName, int _id)
		{
			return SelectNodes(_parent, _nodeName, ATTR_ID, _id.ToString());
		}
		
		public XmlNode GetFirstChild(XmlNode _parent, string _nodeName)
		{
			return GetChildren(_parent, _nodeName).Item(0);
		}
		
		public XmlNode GetFirstChild(XmlNode _parent, string _nodeName, int _id)
		{
			return GetChildren(_parent, _nodeName, _id).Item(0);
		}
		
		
		public string[] GetTime(XmlNode _node)
		{
			
			// Returns the begin and end time of the first EVENT child as raw strings, begin first.
			// Throws if the node has no EVENT child.
			return new string[]
			{
				_node.SelectSingleNode("EVENT").Attributes["begin_time"].Value,
				_node.SelectSingleNode("EVENT").Attributes["end_time"].Value
			};
		}

		public static NoticeManagement GetNotice(XmlNode _node, string _Value)
		{
			NoticeManagement info = new NoticeManagement();
			return info;
		}

		public static AttendUI.AttendRewardData[] GetRewards(XmlNode _node)
		{
			// Results come in this order: gold, then crystal (from the jewel node), then each
			// item. Gold and crystal use id 0. For example, gold 500, jewel 20 and one item with
			// id 3 and count 2 give three entries in that order.
			List<AttendUI.AttendRewardData> list = new List<AttendUI.AttendRewardData>();
			
			XmlNodeList rewards = _node.SelectNodes("item");
			XmlNode jewel = _node.SelectSingleNode("jewel");
			XmlNode gold = _node.SelectSingleNode("gold");
			
			if(gold != null)
			{
				int count = int.Parse(gold.InnerText);
				AttendUI.AttendRewardData data = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Gold, 0, count);
				list.Add(data);
			}
			if(jewel != null)
			{
				int count = int.Parse(jewel.InnerText);
				AttendUI.AttendRewardData data = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Crystal, 0, count);
				list.Add(data);
			}
			
			foreach(XmlNode reward in rewards)
			{
				int id = int.Parse(reward.Attributes["id"].Value);
				int count = int.Parse(reward.Attributes["count"].Value);
				AttendUI.AttendRewardData data = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Item, id, count);
				list.Add(data);
			}
			
			return list.ToArray();
			
		}
		public static Dictionary<int, StagePerfactRewardUI.StageStarReward> GetStarRewards(XmlNode _node)
		{
			// Chapter IDs become the keys, so a repeated CHAPTER ID makes Dictionary.Add throw.
			Dictionary<int, StagePerfactRewardUI.StageStarReward> Starlist = new Dictionary<int, StagePerfactRewardUI.StageStarReward>();
			XmlNodeList StarRewards = _node.SelectNodes("CHAPTER");
			foreach(XmlNode starInfo in StarRewards)
			{
				StagePerfactRewardUI.StageStarReward stagestar = new StagePerfactRewardUI.StageStarReward();
				stagestar.mChapterID = int.Parse((starInfo.Attributes["ID"].Value));
				XmlNodeList reward = starInfo.SelectNodes("REWARD");
				for(int i = 0 ; i < reward.Count; ++i)
				{
					//1단계 2단계구분
					XmlNode nofValue = reward[i];
					// REWARD with NO 1 fills the first tier and NO 2 fills the second, each with
					// its STAR value. Any other NO is skipped, and if a NO repeats, the later
					// REWARD overwrites the earlier one.
					if(int.Parse(reward[i].Attributes["NO"].Value) == 1)
					{
						stagestar.mFristRewards = GetRewards(reward[i]);
						stagestar.mFirstCount = int.Parse(reward[i].Attributes["STAR"].Value);
					}
					else if(int.Parse(reward[i].Attributes["NO"].Value) == 2)
					{
						stagestar.mSecondRewards = GetRewards(reward[i]);
						stagestar.mSecondCount = int.Parse(reward[i].Attributes["STAR"].Value);
					}
					
					
				}
				// Every CHAPTER needs an OPEN child; without one this throws.
				XmlNode open = starInfo.SelectSingleNode("OPEN");
				stagestar.mOpen =	 int.Parse(open.InnerText);
				Starlist.Add(stagestar.mChapterID, stagestar);
			}
			
			return Starlist;
		}


		public static MonthPayView.MonthPayInfo GetMonthPayInfo(XmlNode _node)
		{

			// A missing VERSION attribute leaves version 0. A missing PAY node returns an info
			// with only the version set.
			int version = 0;
			if(_node.Attributes[VERSION] != null)
			{
				version = int.Parse( _node.Attributes[VERSION].Value);
			}

			MonthPayView.MonthPayInfo info = new MonthPayView.MonthPayInfo();
			XmlNode node = _node.SelectSingleNode("PAY");

			info.mVersion = version;

			if(node == null)
			{
				return info;
			}

			if(node.Attributes["ID"] != null)
			{
				info.mID = int.Parse( node.Attributes["ID"].Value);
			}

			if(node.Attributes["bonus_pay"] != null)
			{
				info.mBonusCrystal = int.Parse( node.Attributes["bonus_pay"].Value);
			}

			if(node.Attributes["cost"] != null)
			{
				info.mCost = int.Parse( node.Attributes["cost"].Value);
			}

			if(node.Attributes["count"] != null)
			{
				info.mCount = int.Parse( node.Attributes["count"].Value);
			}

			if(node.Attributes["daily_pay"] != null)
			{
				info.mDailyCrystal = int.Parse( node.Attributes["daily_pay"].Value);
			}
			if(node.Attributes["sale"] != null)
			{
				info.mSaleCost = int.Parse( node.Attributes["sale"].Value);
			}

			XmlNodeList list = node.SelectNodes("image");
			// Copies at most four image URLs: six image nodes fill indexes 0 to 3, while two fill
			// only 0 and 1.
			int copyList = 0;
			if(list.Count > 4)
			{
				copyList = 4;
			}
			else
			{
				copyList = list.Count;
			}

			for(int i=0;i<copyList;++i)
			{
				info.mImageUrls[i] = list[i].InnerText.Trim();
			}

			return info;
		}

		public static bool IsDailyBonusOpen()
		{			
			// Reads the daily_bonus child of the first versionXml node. Any nonzero integer means
			// open; zero or a missing node means closed.
			if(versionXml != null && versionXml.Count > 0) {
				XmlNode dailyBonus = versionXml.Item(0).SelectSingleNode("daily_bonus");
				bool isOpen = false;
				if(dailyBonus != null)
				{
					isOpen = int.Parse(dailyBonus.InnerText) == 0? false:true;
				}
				return isOpen;
			}
			return false;
		}

		public static bool IsApkVersion(string _NodeName, int _Version)
		{
			if(versionXml != null && versionXml.Count > 0) 
			{
				XmlNode NodeData = versionXml.Item(0).SelectSingleNode(_NodeName);
				if(NodeData == null)
				{
					return false;
				}
				int NodeDataInt = 0;
				bool NodeParseCheck = int.TryParse( NodeData.InnerText, out NodeDataInt);
				if(NodeParseCheck == false)
				{
					return false;
				}
				// True only when the stored number is strictly greater: a stored 12 gives true
				// against _Version 11 and false against 12. Non-numeric text gives false.
				return NodeDataInt > _Version ;

			}
			return false;
		}

		// app crystal event
		// _value : value / add

		public static CrystalEventInfo GetCrystalEventInfo(XmlNode _node, string _Value)
		{
			int version = 0;
			if(_node.Attributes[VERSION] != null)
			{
				version = int.Parse( _node.Attributes[VERSION].Value);
			}

			XmlNodeList list = _node.SelectNodes("EVENT");
			CrystalEventInfo info = new CrystalEventInfo();
			
			// Events whose RemainTime is 1 or less are skipped. Each remaining event replaces the
			// previous result, so the last qualifying EVENT in document order is returned; if none
			// qualifies, the result is an empty CrystalEventInfo.
			foreach(XmlNode node in list)
			{
				CrystalEventInfo unitInfo = new CrystalEventInfo();
				unitInfo.mVersion = version;

				unitInfo.SetEndTime(node.Attributes["end_time"].Value);
				unitInfo.SetBeginTime(node.Attributes["begin_time"].Value);
				
				int crystalEndRemainTime = unitInfo.RemainTime( References._GamerData.GetDateTime());
				if(crystalEndRemainTime <= 1)
				{
					continue;
				}

				unitInfo.mEventId = int.Parse( node.Attributes["ID"].Value);
				XmlNodeList subList = node.SelectNodes("SUB");

				foreach(XmlNode sub in subList)
				{
					CrystalEventReward unitReward = new CrystalEventReward();
					unitReward.mId = int.Parse( sub.Attributes["ID"].Value);
					
					// Each SUB must have a gold child and the attribute named by _Value, or
					// parsing throws.
					unitReward.mGold = int.Parse( sub.SelectSingleNode("gold").InnerText);
					unitReward.mValue = int.Parse( sub.Attributes[_Value].Value);

					XmlNodeList items = sub.SelectNodes("item");
					foreach(XmlNode item in items)
					{
						int itemId = int.Parse( item.Attributes["id"].Value);
						int itemCount = int.Parse( item.Attributes["count"].Value);
						unitReward.mItems.Add(itemId, itemCount);
					}

					unitInfo.mEventRewards.Add(unitReward);
					
				}
				info = unitInfo;
			}
			return info;
		}

		public static bool IsWhiteId(XmlNode _node,string _Id)
		{
			// Compares the text of each id child with _Id exactly, including case and whitespace.
			XmlNodeList idInfos = _node.SelectNodes("id");
			foreach(XmlNode idInfo in idInfos)
			{
				if(idInfo.InnerText.Equals( _Id))
				{
					return true;
				}
			}

			return false;
		}

		public static NoticeInfo GetTimes(XmlNode _node)
		{
			NoticeInfo time = new NoticeInfo();
			// Only the first EVENT child is read. Without one, the returned NoticeInfo keeps its
			// defaults.
			XmlNode GetVal = _node.SelectSingleNode("EVENT");
			
			if( GetVal == null)
			{
				return time;
			}
			
			time.SetEndTime(GetVal.Attributes["end_time"].Value);
			time.SetBeginTime(GetVal.Attributes["begin_time"].Value);
			
			return time;
		}

		public static NoticeInfo GetTimesNoEvent(XmlNode _node)
		{
			NoticeInfo time = new NoticeInfo();

			// Reads the times directly from the given node instead of an EVENT child. A null node
			// gives defaults.
			if( _node == null)
			{
				return time;
			}
			
			time.SetEndTime(_node.Attributes["end_time"].Value);
			time.SetBeginTime(_node.Attributes["begin_time"].Value);
			
			return time;
		}

		public static EventPackageInfos GetEventPackageInfo(XmlNode _node)
		{
			int version = 0;
			EventPackageInfos package = new EventPackageInfos();

			if(_node.Attributes[VERSION] != null)
			{
				version = int.Parse( _node.Attributes[VERSION].Value);
			}
			package.mVersion = version;

			XmlNodeList list = _node.SelectNodes("EVENT");
				
			foreach(XmlNode node in list)
			{				
				EventPackageInfo info = new EventPackageInfo();
				if(node == null)
				{
					continue;
				}
				info.mNoticeInfo = GetTimesNoEvent(node);

				// An event is kept only when RemainBeginTime is negative and RemainTime exceeds 1.
				// Other events are skipped without error.
				int newCountTime = info.mNoticeInfo.RemainBeginTime( References._GamerData.GetDateTime());
				if(newCountTime < 0)
				{
					int durTIme = info.mNoticeInfo.RemainTime( References._GamerData.GetDateTime());
					if(durTIme > 1)
					{
						XmlNodeList subList = node.SelectNodes("SUB");

						string id = string.Empty;
						if(node.Attributes["ID"] != null)
						{
							id = node.Attributes["ID"].Value;
						}
						int eventId = int.Parse( id);
						
						info.mId = eventId;

						string name = string.Empty;
						if(node.Attributes["name"] != null)
						{
							name = node.Attributes["name"].Value;
						}
						info.mName = name;
			
						foreach(XmlNode sub in subList)
						{
							EventPacakgSubInfo subInfo = new EventPacakgSubInfo();
							
							if(sub.Attributes["ID"] != null)
							{
								subInfo.mId = int.Parse( sub.Attributes["ID"].Value);
							}
							if(sub.Attributes["google"] != null)
							{
								subInfo.mGoogleKey = sub.Attributes["google"].Value;
							}
							if(sub.Attributes["onestore"] != null)
							{
								subInfo.mOneStoreKey = sub.Attributes["onestore"].Value;
							}
							
							info.mEventPacakgSubInfos.Add(subInfo);
						}
						
						// At most five image URLs are copied, one more than GetMonthPayInfo
						// allows.
						XmlNodeList urllist = node.SelectNodes("image");
						int copyList = 0;
						if(urllist.Count > 5)
						{
							copyList = 5;
						}
						else
						{
							copyList = urllist.Count;
						}
						
						for(int i=0;i<copyList;++i)
						{
							info.mImageUrls[i] = urllist[i].InnerText.Trim();
						}

						// When two EVENT nodes share an ID, the first one kept stays.
						if(package.mEvents.ContainsKey(eventId) == false)
						{
							package.mEvents.Add(eventId, info);
						}

					}
				}
			}
			return package;

		}

		// 이벤트가 등록되어있는지 확인하여 메일박스에 이벤트 보상을 넣어줌
		public static void SetEventMail(XmlNode _node)
		{

			// Adds event mails to the gamer data. Nothing happens unless VERSION is present and
			// positive. Each EVENT, and then each of its SUB nodes, must pass the same timing
			// filter as package events: RemainBeginTime negative and RemainTime above 1.
			XmlNodeList list = _node.SelectNodes("EVENT");

			int version = 0;
			if(_node.Attributes[VERSION] != null)
			{
				version = int.Parse( _node.Attributes[VERSION].Value);
			}

			if(version <= 0)
			{
				return;
			}
			
			foreach(XmlNode node in list)
			{
				NoticeInfo eventInfo = new NoticeInfo();
				eventInfo.SetEndTime(node.Attributes["end_time"].Value);
				eventInfo.SetBeginTime(node.Attributes["begin_time"].Value);

				int newCountTime = eventInfo.RemainBeginTime( References._GamerData.GetDateTime());
				if(newCountTime >= 0)
				{
					continue;
				}
				else
				{
					int eventEndRemainTime = eventInfo.RemainTime( References._GamerData.GetDateTime());
					if(eventEndRemainTime <= 1)
					{
						continue;
					}	
				}

				{
					XmlNodeList subList = node.SelectNodes(EventXmls.NN_SUB);

					string id = node.Attributes[EventXmls.ATTR_ID].Value;
					int idValue = 0;
					bool idCheck = int.TryParse(id, out idValue);
					if(idCheck == false)
					{
						return;
					}
					
					foreach(XmlNode sub in subList)
					{
						NoticeInfo time = new NoticeInfo();

						// SUB times are optional. A SUB without them keeps NoticeInfo defaults,
						// and those defaults decide whether it passes the filter.
						if(sub.Attributes["end_time"] != null)
						{
							time.SetEndTime(sub.Attributes["end_time"].Value);
						}
						if(sub.Attributes["begin_time"] != null)
						{
							time.SetBeginTime(sub.Attributes["begin_time"].Value);
						}

						newCountTime = time.RemainBeginTime( References._GamerData.GetDateTime());
						if(newCountTime >= 0)
						{
						}
						else
						{
							int eventEndRemainTime =time.RemainTime( References._GamerData.GetDateTime());
							if(eventEndRemainTime <= 1)
							{
								continue;
							}

							string title = string.Empty;
							string body = string.Empty;
							if(sub.Attributes["name"] != null)
							{
								title = sub.Attributes["name"].Value;
							}
							if(sub.Attributes["desc"] != null)
							{
								body = sub.Attributes["desc"].Value;
							}

							Mail mail = new Mail();
							mail.mType = Mail.EventType.TimeEvent;
							mail.mNoticeInfo = time;
							if(sub.Attributes[EventXmls.ATTR_ID] != null)
							{
								mail.mMailId = sub.Attributes[EventXmls.ATTR_ID].Value;
							}
							mail.mTitle = title;
							mail.mBody = body;
							mail.mEventId = idValue;
							mail.mVersionId = version;

							
							XmlNodeList RewardList = sub.SelectNodes("REWARD");
							// Gold, jewel and ticket amounts are overwritten by each REWARD node,
							// so with several REWARD nodes the last one's values remain. Items and
							// gacha tickets are handed to the mail once per REWARD.
							foreach(XmlNode reward in RewardList)
							{
								XmlNode getValue = null;
								getValue = reward.SelectSingleNode("gold");
								if(getValue != null && getValue.InnerText != null)
								{
									mail.mGold = int.Parse(getValue.InnerText);
								}
								getValue = reward.SelectSingleNode("jewel");
								if(getValue != null && getValue.InnerText != null)
								{
									mail.mJewel = int.Parse(getValue.InnerText);
								}
								getValue = reward.SelectSingleNode("ticket");
								if(getValue != null && getValue.InnerText != null)
								{
									mail.mLeaf = int.Parse(getValue.InnerText);
								}

								XmlNodeList itemReward = reward.SelectNodes("item");
								mail.SetItem( itemReward);

								XmlNodeList gachaTicket = reward.SelectNodes("boxpaper");
								mail.SetGachaTicket(gachaTicket);
							}

							// The key joins the event ID and the SUB ID with an underscore; for
							// example, event 7 and SUB 2 give "7_2". An existing key keeps its
							// mail, so repeated calls add no duplicates.
							if(References._GamerData.mEventMails.ContainsKey(id + "_" + mail.mMailId) == false)
							{
								References._GamerData.mEventMails.Add(id + "_" + mail.mMailId, mail);
							}
						}
					}
				}
			}
			
		}
	

		private static void UpdateXml(string[] _fileNames)
		{
			downloadFileNames = _fileNames;
		
			// Requests only the file at cachingIndex. OnCompleteUpdateXml calls back here for each
			// following file, so cachingIndex must be reset before a refresh starts.
			References.Inst.eventXmls.UpdateXml(_fileNames[cachingIndex], OnCompleteUpdateXml);
		}

		private static void UpdateSingleXml(string _fileNames, string _url, BaseDelegate _eventComplete)
		{
			References.Inst.eventXmls.UpdateXml(_fileNames, _url, _eventComplete);
		}

		private static void OnCompleteUpdateXml(params object[] _params)
		{
			// Runs after each successful download. With five files, after the fifth one
			// cachingIndex is 5, which is not below the length. The callbacks then fire in the
			// order completion, download, update; the loading indicator closes, and both
			// timestamps take nowTime.
			cachingIndex ++;

			if(downloadFileNames.Length <= cachingIndex)
			{
				if(eventOnCompleteCaching != null)
				{
					eventOnCompleteCaching(eventOnCompleteCachingParams);
				}
				
				if(eventOnDownLoad != null)
				{
					eventOnDownLoad(eventOnCompleteCachingParams);
				}

				if(eventOnUpdate != null)
				{
					eventOnUpdate();
				}
				
				NetworkProcessor.Inst.EndWaitNetworkLoading();
				DownloadTime = References._GamerData.nowTime;
				UpdateTime = DownloadTime;
				return;
			}
			else
			{
				UpdateXml(downloadFileNames);
				return;
			}
		}

		public static void UpdateOneXml(string _fileName, string _url, BaseDelegate onComplete)
		{
			// Single-file refresh that bypasses the chain and cachingIndex. The coroutine also
			// opens the indicator and closes it itself.
			NetworkProcessor.Inst.StartWaitNetworkLoading();
			UpdateSingleXml(_fileName,  _url, onComplete);
		}

		public static void UpdateAllXml(BaseDelegateParams onComplete, BaseDelegateParams onDownLoad,  params object[] _onCompleteParams)
		{
			// Stores the callbacks in static fields for OnCompleteUpdateXml. eventOnUpdate is left
			// as it was, so one set earlier by the daily overload still fires.
			NetworkProcessor.Inst.StartWaitNetworkLoading();
			cachingIndex = 0;

			eventOnCompleteCaching = onComplete;
			eventOnCompleteCachingParams = _onCompleteParams;
			eventOnDownLoad = onDownLoad;
			UpdateXml(EventXmls.FileName.GetAll());		
		}

		// 하루가 지났는지 확인후 확인이  하루가 지난형태이면 다운로드후 OnComplete를 호출
		public static bool UpdateAllXml(System.DateTime _DateTime, BaseDelegate _onComplete)
		{

			// Downloads at most once per calendar day: if DownloadTime falls on the same year,
			// month and day as _DateTime, nothing happens and false is returned. Otherwise the
			// other callbacks are cleared so only _onComplete fires, and true means the download
			// has started, not finished.
			System.DateTime DownLoadTime = GamerData.GetDateTime(EventXmls.DownloadTime);
			if(DownLoadTime.Year == _DateTime.Year && DownLoadTime.Month == _DateTime.Month && DownLoadTime.Day == _DateTime.Day)
			{
				return false;
			}
			
			cachingIndex = 0;
			
			eventOnCompleteCaching = null;
			eventOnCompleteCachingParams = null;
			eventOnDownLoad	= null;
			
			eventOnUpdate = _onComplete;

			NetworkProcessor.Inst.StartWaitNetworkLoading();
			UpdateXml(EventXmls.FileName.GetAll());

			return true;
		}

		public static bool UpdateAllXml(double _NowTime)
		{
			// This only checks elapsed time and starts no download. With UpdateTime 1000, a
			// _NowTime of 4700 is 3700 past it, so UpdateTime becomes 4700 and true is returned. A
			// _NowTime of 4500 returns false and leaves UpdateTime unchanged.
			if(_NowTime - EventXmls.UpdateTime <= 3600f)
			{
				return false;
			}
			EventXmls.UpdateTime = _NowTime;
			return true;
		}
	}
}
