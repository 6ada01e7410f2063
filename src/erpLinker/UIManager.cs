/*
 * Keeps the interface settings in one shared static object and saves it as XML under the user's
 * roaming application data folder.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace erpLinker
{
	public static class UIManager
	{

		private static readonly string LocalPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Zenrilor\erpLinker\GT\Ustawienia.xml";
		public static UstawieniaUI Ustawienia = new UstawieniaUI();

		/// <summary>
		/// Creates the folder if it is missing. FileMode.Create then overwrites any earlier file.
		/// </summary>
		public static void Zapisz()
		{
			XmlSerializer s = new XmlSerializer(typeof(UstawieniaUI));
			Directory.CreateDirectory(Path.GetDirectoryName(LocalPath));
			using (FileStream fs = new FileStream(LocalPath, FileMode.Create))
			{
				s.Serialize(fs, Ustawienia);
			}
		}

		/// <summary>
		/// A missing file gives default settings, and a malformed file throws from Deserialize.
		/// Loading replaces Ustawienia, so any reference kept to the old object goes stale.
		/// </summary>
		public static void Wczytaj()
		{
			if (File.Exists(LocalPath))
			{
				XmlSerializer s = new XmlSerializer(typeof(UstawieniaUI));
				using (FileStream fs = new FileStream(LocalPath, FileMode.Open))
				{
					Ustawienia = (UstawieniaUI)s.Deserialize(fs);
				}
			}
			else
			{
				Ustawienia = new UstawieniaUI();
			}
		}
	}
}
