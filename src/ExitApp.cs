/*
 * Server-sent entry for an app shown in the exit app list.
 */
using System;

[Serializable]
public class ExitApp
{
	public string image;
	public string icon;
	public double cpi;
	public string name;
	public string url;
}
