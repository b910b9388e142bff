/*
 * Scans each checked mail account over POP3, retrieves every message, parses its headers into an
 * ExtractionResult and collects the unique results in Results. Start resets Results and the uid
 * list, then ExtractData walks the accounts and StartExtract handles one account per connection.
 * Progress goes out through five subscriber lists (count, mail found, status text, heartbeat,
 * completion), which callers attach through the Add/Remove pairs. The scan runs on the calling
 * thread, so Application.DoEvents is called between steps to keep the window's message loop
 * running. The completion handler fires once, after the last account.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using EmailExtractor;


public sealed class AccountScanner
{
	/// <summary>
	/// Filled across all accounts of one Start call and cleared at the start of the next, so a
	/// caller that keeps results must copy them before calling Start again.
	/// </summary>
	public List<ExtractionResult> Results = new List<ExtractionResult>();

	private Accounts m_Account = null;
	/// <summary>
	/// Uids already added to Results in the current run; a message whose uid is listed here is
	/// skipped, even when it comes from a different account.
	/// </summary>
	private List<String> uids = new List<string>();

	private EventHandler EmailAddressExracted;
	private CountCallback ReportItem;
	private MailCallback ReportData;
	private StatusCallback ReportString;
	private HeartbeatCallback ReportHeartbeat;

	public delegate void CountCallback(int iVal);
	public delegate void MailCallback(ExtractionResult email_data);
	public delegate void StatusCallback(String reportMsg);
	public delegate void HeartbeatCallback();

	#region Event SetHandlers

	// EmailAddressExracted
	public void AddCompleted(EventHandler f)
	{
		// Lock-free subscribe: combine the handler into a snapshot, then publish it only if the
		// field still holds that snapshot. If another thread changed the field meanwhile,
		// CompareExchange returns the newer value and the loop retries. Every Add/Remove pair
		// below uses the same pattern.
		EventHandler oldHandler;
		EventHandler newHandler;
		do
		{
			oldHandler = EmailAddressExracted;
			newHandler = (EventHandler)Delegate.Combine(oldHandler, f);
		} while (oldHandler != System.Threading.Interlocked.CompareExchange<EventHandler>(ref EmailAddressExracted, newHandler, oldHandler));
	}

	public void RemoveCompleted(EventHandler f)
	{
		EventHandler oldHandler;
		EventHandler newHandler;
		do
		{
			oldHandler = EmailAddressExracted;
			newHandler = (EventHandler)Delegate.Remove(oldHandler, f);
		} while (oldHandler != System.Threading.Interlocked.CompareExchange<EventHandler>(ref EmailAddressExracted, newHandler, oldHandler));
	}


	// ReportItem
	public void AddCountUpdated(CountCallback func)
	{
		CountCallback oldHandler;
		CountCallback newHandler;
		do
		{
			oldHandler = ReportItem;
			newHandler = (CountCallback)Delegate.Combine(oldHandler, func);
		} while (oldHandler != System.Threading.Interlocked.CompareExchange<CountCallback>(ref ReportItem, newHandler, oldHandler));
	}

	public void RemoveCountUpdated(CountCallback func)
	{
		CountCallback oldHandler;
		CountCallback newHandler;
		do
		{
			oldHandler = ReportItem;
			newHandler = (CountCallback)Delegate.Remove(oldHandler, func);
		} while (oldHandler != System.Threading.Interlocked.CompareExchange<CountCallback>(ref ReportItem, newHandler, oldHandler));
	}

	// ReportData
	public void AddMailFound(MailCallback func)
	{
		MailCallback oldHandler;
		MailCallback newHandler;
		do
		{
			oldHandler = ReportData;
			newHandler = (MailCallback)Delegate.Combine(oldHandler, func);
		} while (oldHandler != System.Threading.Interlocked.CompareExchange<MailCallback>(ref ReportData, newHandler, oldHandler));
	}

	public void RemoveMailFound(MailCallback func)
	{
		MailCallback oldHandler;
		MailCallback newHandler;
		do
		{
			oldHandler = ReportData;
			newHandler = (MailCallback)Delegate.Remove(oldHandler, func);
		} while (oldHandler != System.Threading.Interlocked.CompareExchange<MailCallback>(ref ReportData, newHandler, oldHandler));
	}

	// ReportString
	public void AddStatusChanged(StatusCallback func)
	{
		StatusCallback oldHandler;
		StatusCallback newHandler;
		do
		{
			oldHandler = ReportString;
			newHandler = (StatusCallback)Delegate.Combine(oldHandler, func);
		} while (oldHandler != System.Threading.Interlocked.CompareExchange<StatusCallback>(ref ReportString, newHandler, oldHandler));
	}

	public void RemoveStatusChanged(StatusCallback func)
	{
		StatusCallback oldHandler;
		StatusCallback newHandler;
		do
		{
			oldHandler = ReportString;
			newHandler = (StatusCallback)Delegate.Remove(oldHandler, func);
		} while (oldHandler != System.Threading.Interlocked.CompareExchange<StatusCallback>(ref ReportString, newHandler, oldHandler));
	}

	// ReportHeartbeat
	public void AddHeartbeat(HeartbeatCallback func)
	{
		HeartbeatCallback oldHandler;
		HeartbeatCallback newHandler;
		do
		{
			oldHandler = ReportHeartbeat;
			newHandler = (HeartbeatCallback)Delegate.Combine(oldHandler, func);
		} while (oldHandler != System.Threading.Interlocked.CompareExchange<HeartbeatCallback>(ref ReportHeartbeat, newHandler, oldHandler));
	}

	public void RemoveHeartbeat(HeartbeatCallback func)
	{
		HeartbeatCallback oldHandler;
		HeartbeatCallback newHandler;
		do
		{
			oldHandler = ReportHeartbeat;
			newHandler = (HeartbeatCallback)Delegate.Remove(oldHandler, func);

		} while (oldHandler != System.Threading.Interlocked.CompareExchange<HeartbeatCallback>(ref ReportHeartbeat, newHandler, oldHandler));
	}


	#endregion // end Event Set Handlers


	/// <summary>
	/// Results and uids are cleared before the scan, so duplicate detection spans only this call.
	/// </summary>
	public void Start(Accounts account)
	{
		m_Account = account;

		Results.Clear();
		uids.Clear();

		this.ExtractData();
	}

	private void ExtractData()
	{
		// Unchecked accounts are skipped, but DoEvents still runs for each entry.
		for (int i = 0; i < m_Account.Count; i++)
		{
			if (m_Account[i].Checked == true)
			{
				this.StartExtract(m_Account[i]);
			}
			Application.DoEvents();
		}

		// Fires after the loop, once per Start, whether or not any account connected.
		if (this.EmailAddressExracted != null)
			this.EmailAddressExracted(this, new EventArgs());

		Application.DoEvents();
	}

	/// <summary>
	/// Handler exceptions are swallowed so a failing subscriber cannot abort the scan; the same
	/// holds for the other Raise methods.
	/// </summary>
	internal void RaiseCountUpdated(int iVal)
	{
		try
		{
			if (this.ReportItem != null)
			{
				this.ReportItem(iVal);
				Application.DoEvents();
			}
		}
		catch { }
	}

	internal void RaiseMailFound(ExtractionResult email_data)
	{
		try
		{
			if (this.ReportData != null)
			{
				this.ReportData(email_data);
				Application.DoEvents();
			}
		}
		catch { }
	}

	internal void RaiseStatusChanged(String reportMsg)
	{
		try
		{
			if (this.ReportString != null)
			{
				this.ReportString(reportMsg);
			}
		}
		catch { }
	}

	internal void RaiseHeartbeat()
	{
		try
		{
			if (this.ReportHeartbeat != null)
			{
				this.ReportHeartbeat();
			}
		}
		catch { }
	}

	/// <summary>
	/// Inside this method m_Account names the Account parameter, not the Accounts field.
	/// </summary>
	private void StartExtract(Account m_Account)
	{

		MailSession server = new MailSession(m_Account.User,
			m_Account.Password,
			m_Account.Host,
			m_Account.Port,
			m_Account.UseSSL);

		this.RaiseStatusChanged("Starting Extract for: " + m_Account.User);
		Application.DoEvents();

		// <BEGIN Connect to POP3>
		if (!server.IsConnected())
		{
			// A null status means no server reply was received. "-ERR" is reported as bad
			// credentials, and every other status gets the generic connection message.
			if (server.ConnectResult.status == null)
			{
				this.RaiseStatusChanged("Could not Connect to POP3 server.");
			}
			else if (server.ConnectResult.status.Equals("-ERR"))
			{
				this.RaiseStatusChanged("Authentication Failure: Invalid UserName and/or Password.");
			}
			else if (server.ConnectResult.status.Equals("-NO"))
			{
				this.RaiseStatusChanged("Could not Connect to POP3 server.");
			}
			else
			{
				this.RaiseStatusChanged("Could not Connect to POP3 server.");
			}
			Application.DoEvents();
		}
		// <END Connect to POP3>
		else
		{
			// Messages are copied to a local list first, so the reported count and the loop bounds
			// are fixed before any retrieval or deletion.
			System.Collections.ArrayList messages = new System.Collections.ArrayList();


			// <BEGIN Start Fetching POP3 Data>
			foreach (MailItem m in server.Messages)
			{
				messages.Add(m);
				Application.DoEvents();
			}

			this.RaiseCountUpdated(server.Messages.Count);
			// <END Start Fetching POP3 Data>


			for (int index = 0; index < messages.Count; index++)
			{
				Application.DoEvents();

				MailItem m = (MailItem)messages[index];

				this.RaiseStatusChanged("Getting message..");

				string messageText;
				MailSession.FetchStatus returndata = server.Retrieve(m.Index, out messageText, true);

				// Any other fetch status ends processing of this account's remaining messages; the
				// code after the loop still reports completion and disconnects.
				if (returndata != MailSession.FetchStatus.OK && returndata != MailSession.FetchStatus.OK_MAILBOX_LOCKED)
				{
					break;
				}

				this.RaiseStatusChanged("Status : Parsing..");

				switch (returndata)
				{
					case MailSession.FetchStatus.OK:
					case MailSession.FetchStatus.OK_MAILBOX_LOCKED:
						System.Collections.Specialized.NameValueCollection coll = HeaderParser.Parse(messageText);
						ParsedMessage email_data = new ParsedMessage();

						email_data.SetEmailData(coll);

						this.RaiseHeartbeat();

						// Example: if two accounts both hold a message with uid "A1", only the
						// first one seen is added and reported, and the second is dropped.
						if (!uids.Contains(email_data.Data.uid))
						{
							email_data.Data.fromaccount = m_Account.User;
							Results.Add(email_data.Data);
							uids.Add(email_data.Data.uid);
							this.RaiseMailFound(email_data.Data);
							Application.DoEvents();
						}
						break;
				}

				// Deletion runs for every retrieved message when the account does not keep mail,
				// including duplicates that were not added to Results. A failed delete reports
				// nothing.
				if (!m_Account.LeaveMessagesOnServer)
				{
					this.RaiseStatusChanged("Deleting Email...");
					if (server.Delete(m.Index) == MailSession.FetchStatus.OK)
					{
						this.RaiseStatusChanged("Email Deleted.");
					}
				}
			}

			this.RaiseStatusChanged("Finished for: " + m_Account.User);
			Application.DoEvents();
		}

		// Disconnect errors are ignored so the next account still runs; the 300 ms sleep then
		// pauses between accounts.
		try
		{
			if (server != null)
			{
				server.Disconnect();
			}
		}
		catch { }

		Application.DoEvents();
		System.Threading.Thread.Sleep(300);
	}

}
