/*
 * Data for one event: a title, an optional availability test, and its scenes by name.
 */
using System;
using System.Collections.Generic;

public class EventParam
{
	public string title;

	public Func<bool> isAvailable;

	public Dictionary<string, scenesParam> scenes;
}
