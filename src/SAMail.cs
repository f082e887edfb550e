/*
 * Opens a mailto link with the subject and body escaped.
 */
using System;
using UnityEngine;

public class SAMail
{
	public const string NewLine = "%0D%0A";
	public static void Open(string mailTo, string subject, string body)
	{
		body	= Uri.EscapeDataString(body);
		// Escaping turns each NewLine marker the caller wrote into %250D%250A; this turns it back
		// into a line break.
		body	= body.Replace(Uri.EscapeDataString(NewLine), NewLine);
	    subject = Uri.EscapeDataString(subject);
	    
	    Application.OpenURL(string.Format("mailto:?to={0}&subject={1}&body={2}", mailTo, subject, body));
	}
}
