/*
 * Pairs a name with an image, and ToString returns the name.
 */
using System.Drawing;

namespace PELDEBEX.Client.Fax.Detail
{
	public class Thumbnail
	{
		public string Name;
		public Image Image;

		public Thumbnail(string name, Image image)
		{
			Name = name;
			Image = image;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
