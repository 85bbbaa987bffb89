/*
 a minimal web server on the IPs of the computer
*/

using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;

namespace GMWebServer
{
	/// <summary>
	/// Serves files under Program.WebRoot over HTTP on Program.Port, on each IPv4 address of the
	/// machine and on loopback. DoServer calls GetServerIP, which fills IPs, then queues one
	/// ServerThread listener per address. Each listener checks a connecting address against
	/// CIDRList and hands allowed clients to ClientThread, which parses the request line and calls
	/// SendFile for GET or SendFileExists for HEAD. GenerateCIDRList swaps a new list into CIDRList
	/// while listener threads read it, with both sides holding the writer lock on mutex. Log lines
	/// and transfer progress go to the UI through Program.MessageManager.
	/// </summary>
	public class yyWebServer
	{
		/// <summary>
		/// Chunk size in bytes for SendFile; progress is reported once per chunk.
		/// </summary>
		public static int PacketSize = 10000;

		public DataBuffer Buff;
		public IPAddress ServerIP;

		/// <summary>
		/// Allow-list of (network, mask) pairs; each network is stored already ANDed with its mask,
		/// so a match is (ip &amp; mask) == network.
		/// </summary>
		public List<KeyValuePair<uint,uint>> CIDRList;
		/// <summary>
		/// Guards CIDRList; readers and the writer both take the writer lock, so checks run one at
		/// a time.
		/// </summary>
		public ReaderWriterLock mutex;

		public static Dictionary<string, string> MimeTypes;
		public static void SetMimeTypes()
		{
			// The table is static, so every new instance rebuilds the shared table in its
			// constructor. Keys are lowercase, and lookups in GetMimeType match case exactly.
			MimeTypes = new Dictionary<string, string>();

			//add the mime types
			MimeTypes.Add("html", "text/html");
			MimeTypes.Add("htm", "text/html");
			MimeTypes.Add("shtml", "text/html");
			MimeTypes.Add("css", "text/css");
			MimeTypes.Add("xml", "text/xml");
			MimeTypes.Add("gif", "image/gif");
			MimeTypes.Add("jpeg", "image/jpeg");
			MimeTypes.Add("jpg", "image/jpeg");
			MimeTypes.Add("js", "application/x-javascript");
			MimeTypes.Add("atom", "application/atom+xml");
			MimeTypes.Add("rss", "application/rss+xml");

			MimeTypes.Add("mml", "text/mathml");
			MimeTypes.Add("txt", "text/plain");
			MimeTypes.Add("jad", "text/vnd.sun.j2me.app-descriptor");
			MimeTypes.Add("wml", "text/vnd.wap.wml");
			MimeTypes.Add("htc", "text/x-component");

			MimeTypes.Add("png", "image/png");
			MimeTypes.Add("tif", "image/tiff");
			MimeTypes.Add("tiff", "image/tiff");
			MimeTypes.Add("wbmp", "image/vnd.wap.wbmp");
			MimeTypes.Add("ico", "image/x-icon");
			MimeTypes.Add("jng", "image/x-jng");
			MimeTypes.Add("bmp", "image/x-ms-bmp");
			MimeTypes.Add("svg", "image/svg+xml");

			MimeTypes.Add("jar", "application/java-archive");
			MimeTypes.Add("war", "application/java-archive");
			MimeTypes.Add("ear", "application/java-archive");
			MimeTypes.Add("hqx", "application/mac-binhex40");
			MimeTypes.Add("doc", "application/msword ");
			MimeTypes.Add("pdf", "application/pdf");
			MimeTypes.Add("ps", "application/postscript");
			MimeTypes.Add("eps", "application/postscript");
			MimeTypes.Add("ai", "application/postscript");
			MimeTypes.Add("rtf", "application/rtf");
			MimeTypes.Add("xls", "application/vnd.ms-excel");
			MimeTypes.Add("ppt", "application/vnd.ms-powerpoint");
			MimeTypes.Add("wmlc", "application/vnd.wap.wmlc");
			MimeTypes.Add("kml", "application/vnd.google-earth.kml+xml");
			MimeTypes.Add("kmz", "application/vnd.google-earth.kmz");
			MimeTypes.Add("7z", "application/x-7z-compressed");
			MimeTypes.Add("cco", "application/x-cocoa");
			MimeTypes.Add("jardiff", "application/x-java-archive-diff");
			MimeTypes.Add("jnlp", "application/x-java-jnlp-file");
			MimeTypes.Add("run", "application/x-makeself");
			MimeTypes.Add("pl", "application/x-perl");
			MimeTypes.Add("pm", "application/x-perl");
			MimeTypes.Add("prc", "application/x-pilot");
			MimeTypes.Add("pdb", "application/x-pilot");
			MimeTypes.Add("rar", "application/x-rar-compressed");
			MimeTypes.Add("rpm", "application/x-redhat-package-manager");
			MimeTypes.Add("sea", "application/x-sea");
			MimeTypes.Add("swf", "application/x-shockwave-flash");
			MimeTypes.Add("sit", "application/x-stuffit");
			MimeTypes.Add("tcl", "application/x-tcl");
			MimeTypes.Add("tk", "application/x-tcl");
			MimeTypes.Add("der", "application/x-x509-ca-cert");
			MimeTypes.Add("pem", "application/x-x509-ca-cert");
			MimeTypes.Add("crt", "application/x-x509-ca-cert");
			MimeTypes.Add("xpi", "application/x-xpinstall");
			MimeTypes.Add("xhtml", "application/xhtml+xml");
			MimeTypes.Add("zip", "application/zip");
			MimeTypes.Add("bin", "application/octet-stream");
			MimeTypes.Add("exe", "application/octet-stream");
			MimeTypes.Add("dll", "application/octet-stream");
			MimeTypes.Add("deb", "application/octet-stream");
			MimeTypes.Add("dmg", "application/octet-stream");
			MimeTypes.Add("eot", "application/octet-stream");
			MimeTypes.Add("iso", "application/octet-stream");
			MimeTypes.Add("img", "application/octet-stream");
			MimeTypes.Add("msi", "application/octet-stream");
			MimeTypes.Add("msp", "application/octet-stream");
			MimeTypes.Add("msm", "application/octet-stream");

			MimeTypes.Add("mid", "audio/midi");
			MimeTypes.Add("midi", "audio/midi");
			MimeTypes.Add("kar", "audio/midi");
			MimeTypes.Add("mp3", "audio/mpeg");
			MimeTypes.Add("ogg", "audio/ogg");
			MimeTypes.Add("ra", "audio/x-realaudio");
			MimeTypes.Add("3gpp", "video/3gpp");
			MimeTypes.Add("3gp", "video/3gpp");
			MimeTypes.Add("mpeg", "video/mpeg");
			MimeTypes.Add("mpg", "video/mpeg");
			MimeTypes.Add("mov", "video/quicktime");
			MimeTypes.Add("flv", "video/x-flv");
			MimeTypes.Add("mng", "video/x-mng");
			MimeTypes.Add("asx", "video/x-ms-asf");
			MimeTypes.Add("asf", "video/x-ms-asf");
			MimeTypes.Add("wmv", "video/x-ms-wmv");
			MimeTypes.Add("avi", "video/x-msvideo");
			MimeTypes.Add("mp4", "video/mp4");
			MimeTypes.Add("m4v", "video/mp4");
			MimeTypes.Add("webm", "video/webm");
			MimeTypes.Add("ogv", "video/ogg");
		}

		/// <summary>
		/// Incremented by listener threads for each accepted connection.
		/// </summary>
		private int Requests;
	
		
		public byte[] Storage
		{
			get
			{
				return Buff.StorageBuffer;
			}
		}
		
		public yyWebServer()
		{
			Buff = new DataBuffer();
			mutex = new ReaderWriterLock();

			CIDRList = new List<KeyValuePair<uint,uint>>();
			SetMimeTypes();		
		}
		
		private bool DecodeIP(string _ip, bool allowDNS, out uint _IP)
		{
			_IP = 0x7f000001;

			string[] _p = _ip.Split('.');
			if (_p.Length != 4)
			{
				//could be a FQDN
				if (allowDNS)
				{
					// Resolves a name that is not a dotted quad. Lookup exceptions are not caught
					// here and pass to the caller.
					IPHostEntry _hostent = Dns.GetHostEntry(_ip);
					if (_hostent.AddressList.Length == 0) return false;
						
					//find an ipv4 address
					foreach(IPAddress _x in _hostent.AddressList)
					{
						// Takes the first resolved address that splits into four dotted parts; if
						// none does, _p keeps the last address's parts and the length check below
						// fails.
						_p = _x.ToString().Split('.');
						if (_p.Length == 4) break;
					}

					//no ipv4 address found
					if (_p.Length != 4) return false;
				}
				else
				{
					return false;
				}
			}
			
			uint _ip1, _ip2, _ip3, _ip4;
			try
			{
				// A negative part such as "-1" becomes a huge uint after the cast, so the > 255
				// checks reject it. Non-numeric text throws and lands in the catch.
				_ip1 = (uint)Convert.ToInt32(_p[0]);
				_ip2 = (uint)Convert.ToInt32(_p[1]);
				_ip3 = (uint)Convert.ToInt32(_p[2]);
				_ip4 = (uint)Convert.ToInt32(_p[3]);
				
				if (_ip1 < 0 || _ip1 > 255) return false;
				if (_ip2 < 0 || _ip2 > 255) return false;
				if (_ip3 < 0 || _ip3 > 255) return false;
				if (_ip4 < 0 || _ip4 > 255) return false;
			}
			catch
			{
				return false;
			}
			
			_IP = (_ip1 << 24) | (_ip2 << 16) | (_ip3 << 8) | (_ip4);
			return true;
		}

		//Decode the CIDR notation string
		public bool DecodeCIDR(string _cidr, bool allowDNS, out uint _ip, out uint _mask)
		{
			string _sip = "127.0.0.1";
			// Without a slash the entry is a single host, /32.
			string _smask = "32";
			
			_ip = 0x7f000001;	//127.0.0.1
			_mask = 0xffffffff;	//255.255.255.255
			
			int _slash = _cidr.IndexOf('/');
			if (_slash < 0)
			{
				_sip = _cidr;
			}
			else
			{
				_sip = _cidr.Substring(0, _slash);
				_smask = _cidr.Substring(_slash + 1, _cidr.Length - _slash - 1);
			}
			
			if (!DecodeIP(_sip, allowDNS, out _ip))
			{
				// On failure _mask is still all ones and _ip holds whatever DecodeIP left, usually
				// loopback.
				return false;
			}
			
			int _mask_bits = 0;
			try
			{
				_mask_bits = Convert.ToInt32(_smask);
			}
			catch
			{
				return false;
			}

			_mask = 0;
			// Each pass shifts in one high bit: 8 passes give 0xFF000000 and 24 give 0xFFFFFF00. A
			// count above 32 still ends at all ones, and zero or a negative count gives mask 0,
			// which matches every address.
			for(int i = 0; i < _mask_bits; i++)
			{
				_mask = (_mask >> 1) | 0x80000000;
			}

			return true;
		}
		
		public void GenerateCIDRList(string _CIDR_List, bool allowDNS)
		{
			// Entries may be separated by commas, semicolons or newlines; blank entries are
			// skipped below.
			string[] _list = _CIDR_List.Split(new char[] { ',', ';', '\n' } );
			for (int i = 0; i < _list.Length; i++) _list[i] = _list[i].Trim();
				
			mutex.AcquireWriterLock(Timeout.Infinite);
			try
			{
				// Built aside and swapped in whole, so if an exception occurs the old list stays
				// in place.
				List<KeyValuePair<uint, uint>> _newList = new List<KeyValuePair<uint,uint>>();
				for (int i = 0; i < _list.Length; i++)
				{
					if (_list[i] != "")
					{
						uint ip, mask;
						DecodeCIDR(_list[i], allowDNS, out ip, out mask);
						ip = ip & mask;
						_newList.Add(new KeyValuePair<uint, uint>(ip, mask));
					}
				}
				CIDRList = _newList;
			}
			catch
			{
			}
			// Reached even after an exception because the catch above swallows it.
			mutex.ReleaseWriterLock();
		}

		public IPAddress[] IPs;
		public IPAddress GetLocalIP(IPAddress[] _addresses)
		{
			//find an ipv4 address
			for (int i = 0; i < _addresses.Length; i++)
			{
				// Treats any address whose text contains a dot as IPv4; returns null when none
				// does.
				if (_addresses[i].ToString().IndexOf('.') >= 0)
				{
					return _addresses[i];
				}
			}
			return null;
		}

		//This gets the first IPv4 address for the computer
		public IPAddress GetServerIP()
		{
			try
			{
				//get the IP addresses for this computer
				IPHostEntry ipHostInfo = Dns.GetHostEntry(Dns.GetHostName());
				// Set before the IPv4 search so DoServer can loop over all host addresses
				// afterwards.
				IPs = ipHostInfo.AddressList;

				IPAddress ipAddress = GetLocalIP(ipHostInfo.AddressList);	//first entry
				// If GetLocalIP found no IPv4 address, the null address makes this constructor
				// throw, so the catch clears IPs and falls back to loopback.
				IPEndPoint ep = new IPEndPoint(ipAddress, Program.Port);

				//return the IP
				return ipAddress;
			}
			catch
			{
				IPs = new IPAddress[0];
				return IPAddress.Loopback;
			}
		}

		/// <summary>
		/// Lets a thread-pool callback, which takes one object, receive both the listening address
		/// and the server.
		/// </summary>
		public class Wrapper
		{
			public IPAddress ip;
			public yyWebServer server;

			public Wrapper(IPAddress _ip, yyWebServer _server)
			{
				ip = _ip;
				server = _server;
			}
		}

		public void DoServer()
		{
			//Get the machine's currrent IP address
			ServerIP = GetServerIP();

			//Start threads for all IPv4 addresses
			for (int i = 0; i < IPs.Length; i++)
			{
				// Only addresses with a dot get a listener. Loopback is queued separately below,
				// so it is served even when IPs is empty.
				if (IPs[i].ToString().IndexOf('.') >= 0)
				{
					try
					{
						ThreadPool.QueueUserWorkItem(new WaitCallback(ServerThread), new Wrapper(IPs[i], this));
					}
					catch
					{
					}
				}
			}

			//Loopback too
			ThreadPool.QueueUserWorkItem(new WaitCallback(ServerThread), new Wrapper(IPAddress.Loopback, this));
		}
			
		private static void ServerThread(Object stateInfo)
		{
			try
			{
				Wrapper _w = (Wrapper)stateInfo;
				yyWebServer _server = _w.server;
				TcpListener _listener = new TcpListener(_w.ip, Program.Port);
				TcpClient _client = null;
				
				_listener.Start();
				// Loops for the life of the process; the inner catch keeps one failed accept or
				// check from ending the listener.
				while (true)
				{
					try
					{
						_client = _listener.AcceptTcpClient();

						//Check CIDR list
						string _ip = _client.Client.RemoteEndPoint.ToString();
						int _colon_pos = _ip.IndexOf(':');
						if (_colon_pos > 0) _ip = _ip.Substring(0, _colon_pos);
						
						uint _decodedIP;
						bool allow = false;
						
						if (_server.CIDRList.Count == 0)
						{
							// An empty list lets everyone in.
							allow = true;
						}
						else
						{
							if (!_server.DecodeIP(_ip, false, out _decodedIP))
							{
								// An address that does not decode as dotted IPv4 is allowed; DNS
								// is off here, so no lookup is made.
								allow = true;
							}
							else
							{
								//localhost ok
								if (_decodedIP == 0x7f000001)
								{
									allow = true;
								}
								else
								{
									_server.mutex.AcquireWriterLock(Timeout.Infinite);
									try
									{
										foreach(KeyValuePair<uint, uint> _node in _server.CIDRList)
										{
											// Any matching entry allows the client; entries were
											// masked when the list was built.
											if ((_decodedIP & _node.Value) == _node.Key)
											{
												allow = true;
											}
										}
									}
									catch
									{
									}
									_server.mutex.ReleaseWriterLock();
								}
							}
						}
						
						if (allow)
						{
							_server.Requests++;
							// Handling moves to another pool thread so this listener can return to
							// accepting at once.
							ThreadPool.QueueUserWorkItem(new WaitCallback(ClientThread), new KeyValuePair<IPAddress, TcpClient>(_w.ip, _client));
						}
						else
						{
							Program.MessageManager.AddToQueue(eThreadCMD.AddToLogWindow, _ip, "Connection refused", 0);
							_client.Close();
						}
					}
					catch (Exception _ex)
					{
						Console.WriteLine(_ex.ToString());
					}
				}
			}
			catch (Exception _ex)
			{
				Console.WriteLine(_ex.ToString());
			}
		}

		public static void ClientThread(Object stateInfo)
		{
			try
			{
				KeyValuePair<IPAddress, TcpClient> _body = (KeyValuePair<IPAddress, TcpClient>)stateInfo;
				TcpClient _client = _body.Value;				
				NetworkStream _stream = _client.GetStream();
				
				byte[] _bytes = new byte[_client.ReceiveBufferSize];
				// Only what this single read returns is parsed; the rest of the buffer stays zero
				// bytes.
				_stream.Read(_bytes, 0, _client.ReceiveBufferSize);
				
				string _request = Encoding.ASCII.GetString(_bytes);
				string _filename = GetFileName(_request);
				
				if (_filename != null)
				{
					if (_request.StartsWith("GET "))
					{
						SendFile(_client.Client.RemoteEndPoint.ToString(), _stream, _filename);
					}
					else
					{
						// Requests that are neither GET nor HEAD get no response and are closed.
						if (_request.StartsWith("HEAD "))
						{
							SendFileExists(_client.Client.RemoteEndPoint.ToString(), _stream, _filename);
						}
					}
				}
				_client.Close();
			}
			catch (Exception _ex)
			{
				Console.WriteLine(_ex.ToString());
				((KeyValuePair<IPAddress, TcpClient>)stateInfo).Value.Close();
			}
		}

		public static string GetFileName(string _request)
		{
			if (_request.StartsWith("GET ") || _request.StartsWith("HEAD "))
			{
				int _s = _request.IndexOf("HTTP/");
				// Takes the text between the method and "HTTP/". For HEAD this starts at the space
				// after the method, and Trim removes it. If "HTTP/" is missing, the index is -1
				// and Substring throws, which ClientThread catches.
				string _fn = _request.Substring(4, _s - 4).Trim();
				
				//there might be a ? in the request
				_s = _fn.IndexOf('?');
				// Drops a query string, e.g. "/a.png?v=2" -> "/a.png".
				if (_s > 0)
				{
					_fn = _fn.Substring(0, _s).Trim();
				}
				return _fn;
			}
			return null;
		}

		public static string GetMimeType(string _filename)
		{
			string _mime = "text/plain";

			int d = _filename.LastIndexOf('.');
			if (d < 0) return _mime;

			// Takes the text after the last dot, e.g. "/img/logo.png" -> "png". A dot that appears
			// only in a folder name yields an unknown key and so text/plain.
			string ext = _filename.Substring(d + 1, _filename.Length - (d+1));
			if (!MimeTypes.TryGetValue(ext, out _mime))
			{
				_mime = "text/plain";
			}
			return _mime;
		}

		public static void SendFile(string _ip, NetworkStream _stream, string _filename)
		{
			try
			{
				// A bare root request serves index.html.
				if (_filename == "/") _filename = "/index.html";
				
				//check IP address has a :
				if (_ip.IndexOf(':') > 0) _ip = _ip.Substring(0, _ip.IndexOf(':'));
				
				//guard against access to anything using "..\"
				string _f = Program.WebRoot + @"/" + _filename;
				// Percent-escapes are decoded before normalizing, so an encoded ".." is resolved
				// by GetFullPath and caught by the prefix check.
				_f = Uri.UnescapeDataString(_f);

				//normalize
				string _full_path = Path.GetFullPath(_f);
				// The trailing separator stops a sibling folder whose name begins with the root's
				// name from passing the prefix check.
				string _web_root = Path.GetFullPath(Program.WebRoot).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

				//refuse paths outside the web root
				if (!_full_path.StartsWith(_web_root))
				{
					throw new UnauthorizedAccessException();
				}
				
				// The whole file is loaded into memory; a missing or unreadable file throws into
				// the 404 branch.
				byte[] _buffer = File.ReadAllBytes(_f);
				// The returned id ties the progress updates below to this log entry.
				long _log_id = Program.MessageManager.AddToQueue(eThreadCMD.AddToLogWindow, _ip, _filename, 0);

				int _len = _buffer.Length;
				string _mime = GetMimeType(_filename);
				string _header = 
					"HTTP/1.1 200 OK\nServer: GameMaker:Studio\nDate: Thu, 30 Jan 2014 09:08:00 GMT\nContent-Type: " 
					+ _mime 
					+ "\nConnection: close\nContent-Length: " 
					+ _len.ToString() 
					+ "\nContent-Range: bytes 0-" 
					+ (_len - 1).ToString() 
					+ @"/" 
					+ _len.ToString() 
					+ "\nCache-Control: max-age=5\nAccept-Ranges: bytes\n\n";
				
				//serve
				byte[] _packet = UTF8Encoding.UTF8.GetBytes(_header);
				_stream.Write(_packet, 0, _packet.Length);
				_stream.Flush();

				int size = PacketSize;
				int sent = 0;
				double count = 0;

				while (sent < _len)
				{
					//calculate the count of sent bytes (1 == complete)
					size = PacketSize;
					// Each chunk adds PacketSize/_len even when it is short, so for 25000 bytes
					// count goes 0.4, 0.8, 1.2; the final 1.0 update below corrects the total.
					double add = (double)PacketSize / (double)_len;

					//adjust packet size to not overflow the size
					if (size > _len-sent) size = _len-sent;

					//send the data
					_stream.Write(_buffer, sent, size);
					_stream.Flush();

					//inform the UI
					count += add;
					Program.MessageManager.AddToQueue(eThreadCMD.ProgressUpdate, null, null, count, _log_id);

					//take a breather
					System.Threading.Thread.Sleep(1);

					//next packet
					sent += size;
				}
				//done
				Program.MessageManager.AddToQueue(eThreadCMD.ProgressUpdate, null, null, 1.0, _log_id);			
			}
			catch
			{
				// Any failure ends here, whether the path is outside the root, the file is missing
				// or a write failed. The filename is HTML-encoded before going into the error
				// page.
				string _e = String.Format(WebErrors.Error404, WebUtility.HtmlEncode(_filename));
				
				byte[] _e_packet = UTF8Encoding.UTF8.GetBytes(_e);
				_stream.Write(_e_packet, 0, _e_packet.Length);
				_stream.Flush();

				Program.MessageManager.AddToQueue(eThreadCMD.AddToLogWindow, _ip, "ERROR: " + _filename, 0);
			}
		}

		public static void SendFileExists(string _ip, NetworkStream _stream, string _filename)
		{
			try
			{
				// Same steps as SendFile, except that only the headers are written; the file is
				// read just to get its length for Content-Length.
				if (_filename == "/") _filename = "/index.html";

				//check IP address has a :
				if (_ip.IndexOf(':') > 0) _ip = _ip.Substring(0, _ip.IndexOf(':'));

				//guard against access to anything using "..\"
				string _f = Program.WebRoot + @"/" + _filename;
				_f = Uri.UnescapeDataString(_f);

				//normalize
				string _full_path = Path.GetFullPath(_f);
				string _web_root = Path.GetFullPath(Program.WebRoot).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

				//refuse paths outside the web root
				if (!_full_path.StartsWith(_web_root))
				{
					throw new UnauthorizedAccessException();
				}
				
				byte[] _buffer = File.ReadAllBytes(_f);
				// Logged as already complete, since no body follows.
				long _log_id = Program.MessageManager.AddToQueue(eThreadCMD.AddToLogWindow, _ip, _filename, 1.0);

				int _len = _buffer.Length;
				string _mime = GetMimeType(_filename);
				string _header = 
					"HTTP/1.1 200 OK\nServer: GameMaker:Studio\nDate: Thu, 30 Jan 2014 09:08:00 GMT\nContent-Type: " 
					+ _mime
					+ "\nConnection: close\nContent-Length: " 
					+ _len.ToString() 
					+ "\nContent-Range: bytes 0-" 
					+ (_len - 1).ToString() 
					+ @"/" 
					+ _len.ToString() 
					+ "\nCache-Control: max-age=5\nAccept-Ranges: bytes\n\n";
				
				//serve
				byte[] _packet = UTF8Encoding.UTF8.GetBytes(_header);
				_stream.Write(_packet, 0, _packet.Length);
				_stream.Flush();
				
				Program.MessageManager.AddToQueue(eThreadCMD.ProgressUpdate, null, null, 1.0, _log_id);			
			}
			catch
			{
				// If this write also fails, the exception reaches ClientThread, which closes the
				// client.
				string _e = String.Format(WebErrors.Error404, WebUtility.HtmlEncode(_filename));
				
				byte[] _e_packet = UTF8Encoding.UTF8.GetBytes(_e);
				_stream.Write(_e_packet, 0, _e_packet.Length);
				_stream.Flush();	
				
				Program.MessageManager.AddToQueue(eThreadCMD.AddToLogWindow, _ip, "ERROR: " + _filename, 0);
			}
		}

	}
}
