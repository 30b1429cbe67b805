/*
 * Wraps the DevExpress XtraMessageBox in static Show overloads that pass their arguments through
 * unchanged and return the DialogResult of the button the user chose. Every overload calls Init
 * first, which makes XtraEditorLanguageLocalizer the active DevExpress editor localizer. Because
 * this happens on every call and not just the first, a localizer set elsewhere between two calls
 * is replaced before the next box appears. AllowCustomLookAndFeel reads and writes the
 * XtraMessageBox setting directly. That means it affects every XtraMessageBox shown in the
 * process, including those not shown through this class.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;

namespace PELDEBEX.Library.FormLibrary
{
    public static class PELDEBEXMessageBox
    {
	/// <summary>
	/// Replaces whatever localizer is active with XtraEditorLanguageLocalizer's instance, then
	/// records that this has run; it runs again on each call with no check of the flag.
	/// </summary>
	static void Init()
	{
	    DevExpress.XtraEditors.Controls.Localizer.Active = XtraEditorLanguageLocalizer.GetInstance();
	    m_initialized = true;
	}

	/// <summary>
	/// Turns true on the first Show call; no code in this class sets it back to false.
	/// </summary>
	static bool IsInitialized { get { return m_initialized; } }

	/// <summary>
	/// Holds no state of its own: both accessors forward to the static XtraMessageBox property, so
	/// a value set here also applies to boxes shown by calling XtraMessageBox directly.
	/// </summary>
	public static bool AllowCustomLookAndFeel
	{
	    get
	    {
		return DevExpress.XtraEditors.XtraMessageBox.AllowCustomLookAndFeel;
	    }
	    set
	    {
		DevExpress.XtraEditors.XtraMessageBox.AllowCustomLookAndFeel = value;
	    }
	}
	/// <summary>
	/// Text-only overload with no caption; every overload below follows the same pattern of Init
	/// followed by a call to the matching XtraMessageBox.Show.
	/// </summary>
	public static DialogResult Show(string text)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(text);
	}

	/// <summary>
	/// Overloads taking an IWin32Window pass it on as the owner window of the box.
	/// </summary>
	public static DialogResult Show(IWin32Window owner, string text)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(owner, text);
	}

	public static DialogResult Show(string text, string caption)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(text, caption);
	}

	/// <summary>
	/// Overloads taking a UserLookAndFeel pass it on so the caller can style this one box; the
	/// other arguments mirror the overloads without it.
	/// </summary>
	public static DialogResult Show(UserLookAndFeel lookAndFeel, string text)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(lookAndFeel, text);
	}

	public static DialogResult Show(IWin32Window owner, string text, string caption)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(owner, text, caption);
	}

	public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(text, caption, buttons);
	}

	public static DialogResult Show(UserLookAndFeel lookAndFeel, IWin32Window owner, string text)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(lookAndFeel, owner, text);
	}

	public static DialogResult Show(UserLookAndFeel lookAndFeel, string text, string caption)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(lookAndFeel, text, caption);
	}

	public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(owner, text, caption, buttons);
	}

	public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(text, caption, buttons, icon);
	}

	public static DialogResult Show(UserLookAndFeel lookAndFeel, IWin32Window owner, string text, string caption)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(lookAndFeel, owner, text, caption);
	}

	public static DialogResult Show(UserLookAndFeel lookAndFeel, string text, string caption, MessageBoxButtons buttons)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(lookAndFeel, text, caption, buttons);
	}

	public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(owner, text, caption, buttons, icon);
	}

	/// <summary>
	/// MessageBoxDefaultButton picks which button starts focused; for example, Button2 with
	/// MessageBoxButtons.YesNo makes No the default.
	/// </summary>
	public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(text, caption, buttons, icon, defaultButton);
	}

	public static DialogResult Show(UserLookAndFeel lookAndFeel, IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(lookAndFeel, owner, text, caption, buttons);
	}

	public static DialogResult Show(UserLookAndFeel lookAndFeel, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(lookAndFeel, text, caption, buttons, icon);
	}

	public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
	}

	public static DialogResult Show(UserLookAndFeel lookAndFeel, IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(lookAndFeel, owner, text, caption, buttons, icon);
	}

	public static DialogResult Show(UserLookAndFeel lookAndFeel, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(lookAndFeel, text, caption, buttons, icon, defaultButton);
	}

	/// <summary>
	/// Uses an explicit DialogResult array as the button set instead of a MessageBoxButtons value,
	/// an Icon image, an int defaultButton, and a MessageBoxIcon passed as messageBeepSound; for
	/// example, new[] { DialogResult.Retry, DialogResult.Cancel } gives two buttons.
	/// </summary>
	public static DialogResult Show(IWin32Window owner, string text, string caption, DialogResult[] buttons, Icon icon, int defaultButton, MessageBoxIcon messageBeepSound)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(owner, text, caption, buttons, icon, defaultButton, messageBeepSound);
	}

	public static DialogResult Show(UserLookAndFeel lookAndFeel, IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(lookAndFeel, owner, text, caption, buttons, icon, defaultButton);
	}

	/// <summary>
	/// Same as the array-based overload above, with a UserLookAndFeel added first.
	/// </summary>
	public static DialogResult Show(UserLookAndFeel lookAndFeel, IWin32Window owner, string text, string caption, DialogResult[] buttons, Icon icon, int defaultButton, MessageBoxIcon messageBeepSound)
	{
	    Init();
	    return DevExpress.XtraEditors.XtraMessageBox.Show(lookAndFeel, owner, text, caption, buttons, icon, defaultButton, messageBeepSound);
	}

	/// <summary>
	/// Static, so it is shared by every caller in the process; Init only ever writes true, so once
	/// set it stays set.
	/// </summary>
	private static bool m_initialized = false;
    }
}
