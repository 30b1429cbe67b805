using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using PELDEBEX.Client.Framework.DragDrop;

namespace PELDEBEX.Client.Framework.DragDrop
{
    /// <summary>Where a drop lands (a node, a row) as the drop handlers see it.</summary>
    public interface IBaseParam { }

    public class TreeViewParam : IBaseParam
    {
        public TreeViewParam() { }
        public TreeViewParam(Node node) { Node = node; }
        public Node Node { get; private set; }
    }

    public delegate DragDropEffects DropEffectDelegate(object obj, IBaseParam param);
    public delegate void DropActionDelegate(object obj, IBaseParam param);

    [Flags]
    public enum DragSource { None = 0, DataGridView = 1, TreeView = 2, ListView = 4 }

    public enum DropType { Drop, MoveIntoNode }
}

namespace PELDEBEX.Client.DragDrop
{
    /// <summary>The drops each control accepts: by the type of the dragged object, an effect and an action.</summary>
    public static class Facade
    {
        private class Entry
        {
            public Type Type; public DropType DropType; public DropEffectDelegate Effect; public DropActionDelegate Action;
        }

        private static readonly Dictionary<Control, List<Entry>> s_drops = new Dictionary<Control, List<Entry>>();

        public static void addSupportedDrop(Control control, Type type, int sources, string name, string names,
            DropEffectDelegate effect, DropActionDelegate action)
        {
            addSupportedDrop(control, type, DropType.Drop, sources, name, names, effect, action);
        }

        public static void addSupportedDrop(Control control, Type type, DropType dropType, int sources, string name, string names,
            DropEffectDelegate effect, DropActionDelegate action)
        {
            if (!s_drops.ContainsKey(control)) s_drops[control] = new List<Entry>();
            s_drops[control].Add(new Entry { Type = type, DropType = dropType, Effect = effect, Action = action });
        }

        public static void removeSupportedDrop(Control control) { s_drops.Remove(control); }

        public static DragDropEffects getDropEffect(Control control, DragEventArgs e, IBaseParam param, DropType dropType = DropType.Drop)
        {
            object obj;
            Entry entry = Find(control, e == null ? null : e.Data, dropType, out obj);
            return entry == null || entry.Effect == null ? DragDropEffects.None : entry.Effect(obj, param);
        }

        public static void doDropAction(Control control, DragEventArgs e, IBaseParam param, DropType dropType = DropType.Drop)
        {
            doDropAction(control, e == null ? null : e.Data, param, dropType);
        }

        public static void doDropAction(Control control, IDataObject data, IBaseParam param, DropType dropType = DropType.Drop)
        {
            object obj;
            Entry entry = Find(control, data, dropType, out obj);
            if (entry != null && entry.Action != null && entry.Effect(obj, param) != DragDropEffects.None)
                entry.Action(obj, param);
        }

        /// <summary>Pastes: drops what the clipboard holds.</summary>
        public static void doDropAction(Control control, IBaseParam param)
        {
            doDropAction(control, Clipboard.GetDataObject(), param);
        }

        /// <summary>The caption of a paste when the clipboard holds what the control takes, else null.</summary>
        public static string getPasteText(Control control, IBaseParam param)
        {
            object obj;
            return Find(control, Clipboard.GetDataObject(), DropType.Drop, out obj) == null ? null : PELDEBEX.Client.Language.LanguageService.GetString("Common.Button.Paste");
        }

        /// <summary>The handler of the control for the dragged data's type and the drop type.</summary>
        private static Entry Find(Control control, IDataObject data, DropType dropType, out object obj)
        {
            obj = null;
            List<Entry> entries;
            if (data == null || !s_drops.TryGetValue(control, out entries)) return null;
            foreach (Entry entry in entries)
                if (entry.DropType == dropType && data.GetDataPresent(entry.Type))
                {
                    obj = data.GetData(entry.Type);
                    return entry;
                }
            return null;
        }
    }

    /// <summary>The cursor shown while a node is dragged: its text beside the pointer.</summary>
    public static class ImageCursorDrag
    {
        /// <summary>The pointer (the arrow for an allowed drop, else the no-drop sign) with the node's text on its right.</summary>
        public static Cursor drawDragCursor(Node node, Point position, bool allow)
        {
            Cursor pointer = allow ? Cursors.Default : Cursors.No;
            Size text = TextRenderer.MeasureText(node.Text, Control.DefaultFont);
            // a cursor's rows are whole 32-bit words, and a cursor file's width is one byte: a long text is cut
            using (Bitmap image = new Bitmap(Math.Min(224, (32 + text.Width + 31) / 32 * 32), Math.Max(32, text.Height)))
            {
                using (Graphics g = Graphics.FromImage(image))
                {
                    pointer.Draw(g, new Rectangle(0, 0, 32, 32));
                    TextRenderer.DrawText(g, node.Text, Control.DefaultFont, new Point(32, (image.Height - text.Height) / 2), SystemColors.ControlText);
                }
                // the image as a cursor file: an icon file whose header says cursor, with the pointer's hot spot
                MemoryStream file = new MemoryStream();
                using (System.Drawing.Icon icon = System.Drawing.Icon.FromHandle(image.GetHicon()))
                    icon.Save(file);
                byte[] bytes = file.ToArray();
                bytes[2] = 2;
                BitConverter.GetBytes((ushort)pointer.HotSpot.X).CopyTo(bytes, 10);
                BitConverter.GetBytes((ushort)pointer.HotSpot.Y).CopyTo(bytes, 12);
                return new Cursor(new MemoryStream(bytes));
            }
        }
    }
}
