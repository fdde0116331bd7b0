// Stand-in for ABB's robot controller and its PC SDK, a device that cannot be had here:
// the controller keeps its event log in an XML file, named by the environment variable
// CONTROLLER_EVENTLOG, else eventlog.xml in the working directory (README.md gives its layout).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using ABB.Robotics.Controllers.EventLogDomain;

namespace ABB.Robotics.Controllers
{
	public class Controller
	{
		private EventLog _eventLog = new EventLog();

		public EventLog EventLog {
			get { return _eventLog; }
		}

		public void Dispose() {
			_eventLog.Stop();
		}
	}
}

namespace ABB.Robotics.Controllers.RapidDomain
{
}

namespace ABB.Robotics.Controllers.IOSystemDomain
{
}

namespace ABB.Robotics.Controllers.EventLogDomain
{
	public enum EventLogEntryType
	{
		Error,
		Warning,
		Information
	}

	public delegate void MessageWrittenEventHandler(object sender, MessageWrittenEventArgs e);

	public class MessageWrittenEventArgs : EventArgs
	{
		private EventLogMessage _message;

		internal MessageWrittenEventArgs(EventLogMessage message) {
			_message = message;
		}

		public EventLogMessage Message {
			get { return _message; }
		}
	}

	/// <summary>
	/// The event log file. About once a second a background thread reads it and raises
	/// MessageWritten for each message whose sequence number is above the highest seen.
	/// </summary>
	public class EventLog
	{
		private string _path = Environment.GetEnvironmentVariable("CONTROLLER_EVENTLOG") ?? "eventlog.xml";
		private ManualResetEvent _stop = new ManualResetEvent(false);
		private int _lastSequenceNumber;

		public event MessageWrittenEventHandler MessageWritten;

		internal EventLog() {
			_lastSequenceNumber = Read().Select(m => m.SequenceNumber).DefaultIfEmpty().Max();
			new Thread(Watch) { IsBackground = true }.Start();
		}

		public EventLogCategory GetCategory(int categoryId) {
			return new EventLogCategory(Read().Where(m => m.CategoryId == categoryId).ToList());
		}

		internal void Stop() {
			_stop.Set();
		}

		private void Watch() {
			while (!_stop.WaitOne(1000)) {
				List<EventLogMessage> messages;
				try {
					messages = Read();
				}
				catch (Exception e) when (e is IOException || e is XmlException) {
					continue; // written just now: read it again in a second
				}
				foreach (EventLogMessage msg in messages.Where(m => m.SequenceNumber > _lastSequenceNumber)) {
					_lastSequenceNumber = msg.SequenceNumber;
					MessageWrittenEventHandler handler = MessageWritten;
					if (handler != null) {
						handler(this, new MessageWrittenEventArgs(msg));
					}
				}
			}
		}

		private List<EventLogMessage> Read() {
			if (!File.Exists(_path)) {
				return new List<EventLogMessage>();
			}
			return XDocument.Load(_path).Root.Elements("Message").Select(e => new EventLogMessage(e)).ToList();
		}
	}

	public class EventLogCategory
	{
		private List<EventLogMessage> _messages;

		internal EventLogCategory(List<EventLogMessage> messages) {
			_messages = messages;
		}

		/// <summary>Oldest first.</summary>
		public List<EventLogMessage> Messages {
			get { return _messages; }
		}

		// Holds nothing to free.
		public void Dispose() {
		}
	}

	/// <summary>
	/// One Message element of the file; Body is the whole element as XML.
	/// </summary>
	public class EventLogMessage
	{
		private XElement _element;

		internal EventLogMessage(XElement element) {
			_element = element;
		}

		public int CategoryId {
			get { return (int)_element.Attribute("category"); }
		}

		public int Number {
			get { return (int)_element.Attribute("number"); }
		}

		public int SequenceNumber {
			get { return (int)_element.Attribute("sequence"); }
		}

		public EventLogEntryType Type {
			get { return (EventLogEntryType)Enum.Parse(typeof(EventLogEntryType), (string)_element.Attribute("type")); }
		}

		public string Title {
			get { return (string)_element.Element("Title"); }
		}

		public DateTime TimeStamp {
			get { return DateTime.Parse((string)_element.Attribute("timestamp"), CultureInfo.InvariantCulture); }
		}

		public string Body {
			get { return _element.ToString(); }
		}

		// A disposed message holds no data: reading it throws.
		public void Dispose() {
			_element = null;
		}
	}
}
