// Stand-in for the Ralleno framework's Ralleno.Framework20.UserData (saved user data; older name: Kittehface); the library is not available here.
// Files live on disk, one per file name, in a folder per profile under UserData.DataFolder; stored plainly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Profile = Ralleno.Framework20.Profiles.Profile;

namespace Ralleno.Framework20
{
	public static class UserData
	{
		public enum WriteMode { Queued, Serialize }

		public class Result
		{
			readonly bool m_bSuccess;
			internal Result(bool bSuccess) { m_bSuccess = bSuccess; }
			public bool IsSuccess() => m_bSuccess;
			public bool IsFailure() => !m_bSuccess;
		}

		public class FileDefinition
		{
			public class EncryptionDefinition
			{
				// Accepted, not applied: the stand-in stores data plainly.
				public EncryptionDefinition(byte[] iv, byte[] key, byte[] salt) { }
			}

			public class PS4Definition
			{
				public string title;
				public string subtitle;
				public string detail;

				public PS4Definition(string title = null, string subtitle = null, string detail = null, string titleId = null, string userParam = null, string dirName = null,
					string saveIcon = null, int saveIconSize = 0, string dirNameFormat = null, bool isVirtual = false)
				{
					this.title = title;
					this.subtitle = subtitle;
					this.detail = detail;
				}

				internal PS4Definition Copy() => (PS4Definition)MemberwiseClone();
			}

			public string fileName { get; set; }
			public PS4Definition ps4Definition;

			public FileDefinition(string fileName, bool showFileNotFound = false, bool showNoHardwareSpace = false, bool showProgressDialogue = false,
				bool softWriteFail = false, EncryptionDefinition encryptionDefinition = null, PS4Definition ps4Definition = null)
			{
				this.fileName = fileName;
				this.ps4Definition = ps4Definition ?? new PS4Definition();
			}

			public FileDefinition(FileDefinition other)
			{
				fileName = other.fileName;
				ps4Definition = other.ps4Definition?.Copy();
			}
		}

		public class SearchResult
		{
			public FileDefinition fileDefinition;
			public DateTime fileDateTime;
		}

		public class File
		{
			public string filename { get; }
			public Profile owner { get; }

			public event Action<File, Result> OnReadCompleted;
			public event Action<File, Result> OnWriteCompleted;
			public event Action<File, Result> OnDeleteCompleted;

			// key -> value serialized with its own type; Queued values are serialized at Write.
			Dictionary<string, string> m_dData = new Dictionary<string, string>();
			Dictionary<string, Func<string>> m_dQueued = new Dictionary<string, Func<string>>();
			bool m_bMounted = true;

			internal File(Profile xOwner, string sFilename)
			{
				owner = xOwner;
				filename = sFilename;
			}

			string Path => System.IO.Path.Combine(ProfileFolder(owner), filename);

			internal bool Load()
			{
				if (!System.IO.File.Exists(Path)) return false;
				using (FileStream xStream = System.IO.File.OpenRead(Path))
				{
					m_dData = (Dictionary<string, string>)new DataContractSerializer(typeof(Dictionary<string, string>)).ReadObject(xStream);
				}
				m_dQueued.Clear();
				return true;
			}

			void Flush()
			{
				foreach (KeyValuePair<string, Func<string>> xEntry in m_dQueued) m_dData[xEntry.Key] = xEntry.Value();
				m_dQueued.Clear();
			}

			public void Read()
			{
				bool bOk = m_bMounted && Try(Load);
				Platform.Queue(() => OnReadCompleted?.Invoke(this, new Result(bOk)));
			}

			public void Write()
			{
				bool bOk = m_bMounted && Try(() =>
				{
					Flush();
					Directory.CreateDirectory(ProfileFolder(owner));
					using (FileStream xStream = System.IO.File.Create(Path))
					{
						new DataContractSerializer(typeof(Dictionary<string, string>)).WriteObject(xStream, m_dData);
					}
					return true;
				});
				Platform.Queue(() => OnWriteCompleted?.Invoke(this, new Result(bOk)));
			}

			public void Delete()
			{
				bool bOk = m_bMounted && Try(() =>
				{
					if (!System.IO.File.Exists(Path)) return false;
					System.IO.File.Delete(Path);
					m_dData.Clear();
					m_dQueued.Clear();
					return true;
				});
				Platform.Queue(() => OnDeleteCompleted?.Invoke(this, new Result(bOk)));
			}

			public void Unmount()
			{
				m_bMounted = false;
			}

			public bool Contains(string key) => m_dData.ContainsKey(key) || m_dQueued.ContainsKey(key);

			public void Set<T>(string key, T value, WriteMode mode)
			{
				if (mode == WriteMode.Serialize)
				{
					m_dQueued.Remove(key);
					m_dData[key] = Serialize(typeof(T), value);
				}
				else
				{
					m_dQueued[key] = () => Serialize(typeof(T), value);
				}
			}

			public T Get<T>(string key, T def)
			{
				if (m_dQueued.TryGetValue(key, out Func<string> fQueued)) return (T)Deserialize(typeof(T), fQueued());
				if (m_dData.TryGetValue(key, out string sValue)) return (T)Deserialize(typeof(T), sValue);
				return def;
			}
		}

		public static event Action<File, Result> OnFileMounted;
		public static event Action<Profile, FileDefinition, Result> OnFileExists;
		public static event Action<Profile, string, List<SearchResult>, Result> OnSearchCompleted;
		internal static void Prune() { OnFileMounted = Platform.Prune(OnFileMounted); OnFileExists = Platform.Prune(OnFileExists); OnSearchCompleted = Platform.Prune(OnSearchCompleted); }

		// Host/test-facing: root folder of all profiles' data.
		public static string DataFolder { get; set; } = Environment.GetEnvironmentVariable("RALLENO_DATA_DIR") ??
			System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AirportGame");

		static List<Type> s_axKnownTypes = new List<Type>();

		public static void RegisterDataType(Type t)
		{
			if (!s_axKnownTypes.Contains(t)) s_axKnownTypes.Add(t);
		}

		public static void Mount(Profile p, object context, FileDefinition d)
		{
			File xFile = new File(p, d.fileName);
			bool bOk = p != null && Try(() => { xFile.Load(); return true; });
			Platform.Queue(() => OnFileMounted?.Invoke(xFile, new Result(bOk)));
		}

		public static void Exists(Profile p, object context, FileDefinition d)
		{
			bool bOk = p != null && System.IO.File.Exists(System.IO.Path.Combine(ProfileFolder(p), d.fileName));
			Platform.Queue(() => OnFileExists?.Invoke(p, d, new Result(bOk)));
		}

		// Finds the profile's files whose names match query ('*' matches any run of characters).
		public static void Search(Profile p, string query, FileDefinition d)
		{
			List<SearchResult> axResults = new List<SearchResult>();
			bool bOk = p != null && Try(() =>
			{
				string sFolder = ProfileFolder(p);
				if (!Directory.Exists(sFolder)) return true;
				string[] asFiles = Directory.GetFiles(sFolder, query);
				Array.Sort(asFiles, StringComparer.Ordinal);
				foreach (string sFile in asFiles)
				{
					FileDefinition xDefinition = new FileDefinition(d);
					xDefinition.fileName = System.IO.Path.GetFileName(sFile);
					axResults.Add(new SearchResult { fileDefinition = xDefinition, fileDateTime = System.IO.File.GetLastWriteTime(sFile) });
				}
				return true;
			});
			Platform.Queue(() => OnSearchCompleted?.Invoke(p, query, axResults, new Result(bOk)));
		}

		static string ProfileFolder(Profile p) => System.IO.Path.Combine(DataFolder, p.m_sName);

		static bool Try(Func<bool> fWork)
		{
			try { return fWork(); }
			catch (Exception xException) { UnityEngine.Debug.LogException(xException); return false; }
		}

		static string Serialize(Type t, object value)
		{
			StringWriter xText = new StringWriter();
			using (XmlWriter xWriter = XmlWriter.Create(xText))
			{
				new DataContractSerializer(t, s_axKnownTypes).WriteObject(xWriter, value);
			}
			return xText.ToString();
		}

		static object Deserialize(Type t, string s)
		{
			using (XmlReader xReader = XmlReader.Create(new StringReader(s)))
			{
				return new DataContractSerializer(t, s_axKnownTypes).ReadObject(xReader);
			}
		}
	}
}
