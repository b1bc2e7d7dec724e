/*
 * Plain serializable payload holding a referral code, emails, subject and content.
 */
using System;

[Serializable]
public class BatchData
{
	public string refCode;
	public string emails;
	public string subject;
	public string content;
}
