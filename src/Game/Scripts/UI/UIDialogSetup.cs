using System;
using UnityEngine;

/// <summary>
/// One dialog as UIDialog queues and shows it: texts (terms unless the localise flags say otherwise), up to three
/// buttons, the sticker and body images, the kind of dialog, and what to call with the button pressed.
/// </summary>
public class UIDialogSetup
{
	public string title;
	public string body;
	public string button0;
	public string button1;
	public string button2;
	public Sprite image;
	public Texture2D bodyImage;
	public bool isReminder;
	public bool isEvent;
	public bool isEventAnnouncement;
	public bool isMoreInfo;
	public UIDialog.LocaliseFlags m_localiseFlags;
	public Action<UIDialog.ButtonPressed> action;
}
