/*
 * Fills a help TextBlock with context help for a screen element. The public overloads take a
 * control or a name, with an optional module prefix. They clear the block, pick the help content
 * by name, flash the background and, for one name, add a promotional image link. Failures are
 * swallowed, so help never breaks the calling screen.
 */
using erpLinker.WskazowkiPomocNs;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace erpLinker
{
	public static class WskazowkiPomoc
	{
		public static void PobierzPomoc(TextBlock tb, Control kontrolkaDoOpisu, string modul = null)
		{
			try
			{
				if (kontrolkaDoOpisu != null)
				{
					// Only the control's Name is used; a null control leaves the block untouched.
					PobierzPomoc(tb, kontrolkaDoOpisu.Name, modul);
				}
			}
			catch (Exception)
			{

			}
		}

		public static void PobierzPomoc(TextBlock tb, string nazwa = "", string modul = null)
		{
			try
			{
				tb.Inlines.Clear();

				// Reset on every call because UstawReklame centres the block for one name, and
				// that alignment would otherwise carry over to later help.
				tb.TextAlignment = TextAlignment.Justify;

				if (modul != null)
				{
					// For example, module "Partnerzy" and name "groupBoxDokumenty" give
					// "Partnerzy_groupBoxDokumenty".
					nazwa = modul + "_" + nazwa;
				}

				PobierzPomocOKontrolce(tb, nazwa);

				// Kept in its own try so that a failed animation still lets the promotional part
				// be added.
				try
				{
					AnimujPoZmienie(tb);
				}
				catch (Exception)
				{

				}

				UstawReklame(tb, nazwa);
			}
			catch (Exception)
			{
				// błąd
			}
		}

		private static void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			// Opens the link with the shell's default handler, since a Hyperlink in a plain
			// TextBlock does not navigate by itself.
			Process.Start(e.Uri.AbsoluteUri);
		}

		/// <summary>
		/// Appends after the help text. "Towary_Synchronizacja" has no branch in
		/// PobierzPomocOKontrolce, so it gets the default help followed by this image link.
		/// </summary>
		private static void UstawReklame(TextBlock tb, string nazwa)
		{
			// Wyróżnienia
			if (nazwa == "Towary_Synchronizacja")
			{
				tb.TextAlignment = TextAlignment.Center;
				tb.Inlines.Add(new LineBreak());

				tb.Inlines.Add(new Bold(new Run("Może Cie zainteresować:")));

				tb.Inlines.Add(new LineBreak());
				tb.Inlines.Add(new LineBreak());

				Hyperlink cLink = new Hyperlink();
				cLink.NavigateUri = new System.Uri("https://www.vendor.example/realizacje/programy/subiekt_import_xls.html");
				cLink.RequestNavigate += Hyperlink_RequestNavigate;

				var wzor = new System.Windows.Controls.Image();
				var bitmapa = new BitmapImage();
				bitmapa.BeginInit();
				// The image is loaded from the application's embedded resources through a pack
				// URI.
				bitmapa.UriSource = new Uri("pack://application:,,,/Resources/gt_towary_box.png");
				bitmapa.EndInit();
				wzor.Source = bitmapa;

				var wzorInline = new InlineUIContainer(wzor);
				cLink.Inlines.Add(wzorInline);

				tb.Inlines.Add(cLink);
			}
		}

		private static void PobierzPomocOKontrolce(TextBlock tb, string nazwa)
		{
			// Branch order matters: the exact "Partnerzy_groupBoxDokumenty" test must stay before
			// the StartsWith("Partnerzy") branch, which would otherwise take it. Any unmatched
			// name gets the default help.
			if (nazwa == "groupBoxInfo")
			{
				WskazowkiPomocWartosci.Pobierz_GroupBoxInfo(tb);
			}
			else if (nazwa == "groupBoxPolaczenieZBaza")
			{
				WskazowkiPomocWartosci.Pobierz_GroupBoxPolaczenieZBaza(tb);
			}
			else if (nazwa == "groupBoxPolaczenieErp")
			{
				WskazowkiPomocWartosci.Pobierz_GroupBoxPolaczenieErp(tb);
			}
			else if (nazwa == "Partnerzy_groupBoxDokumenty")
			{
				WskazowkiPomocWartosci.Pobierz_Partnerzy_ListaGoupBoxDokumenty(tb);
			}
			else if (nazwa.StartsWith("Partnerzy"))
			{
				WskazowkiPomocWartosci.Pobierz_Partnerzy_Lista(tb);
			}
			else if (nazwa == "Produkty_Synchronizacja")
			{
				WskazowkiPomocWartosci.Pobierz_DomyslnaProdukty(tb);
			}
			else if (nazwa == "Kontrahenci_Synchronizacja")
			{
				WskazowkiPomocWartosci.Pobierz_DomyslnaKontrahenci(tb);
			}
			else if (nazwa == "Dokumenty_Synchronizacja")
			{
				WskazowkiPomocWartosci.Pobierz_DomyslnaDokumenty(tb);
			}
			else
			{
				WskazowkiPomocWartosci.Pobierz_Domyslna(tb);
			}
		}

		private static void AnimujPoZmienie(TextBlock tb)
		{

			// Both storyboards animate the background brush colour, so the block needs a
			// modifiable SolidColorBrush. Otherwise Begin throws and the caller swallows the
			// error.
			var animation = new ColorAnimation();
			animation.From = (Color)ColorConverter.ConvertFromString("#00ffea00");
			animation.To = (Color)ColorConverter.ConvertFromString("#FFE0EA12");
			animation.Duration = TimeSpan.FromMilliseconds(300);

			Storyboard storyboard = new Storyboard();
			storyboard.Children.Add(animation);
			Storyboard.SetTarget(animation, tb);
			Storyboard.SetTargetProperty(animation, new PropertyPath("(TextBlock.Background).(SolidColorBrush.Color)"));
			storyboard.Begin();


			var animation2 = new ColorAnimation();
			animation2.From = (Color)ColorConverter.ConvertFromString("#FFE0EA12");
			animation2.To = (Color)ColorConverter.ConvertFromString("#00ffea00");
			animation2.Duration = TimeSpan.FromMilliseconds(300);
			// Starts when the fade-in ends and is composed over it, so the fade-in is not replaced.
			animation2.BeginTime = TimeSpan.FromMilliseconds(300);

			Storyboard storyboard2 = new Storyboard();
			storyboard2.Children.Add(animation2);
			Storyboard.SetTarget(animation2, tb);
			Storyboard.SetTargetProperty(animation2, new PropertyPath("(TextBlock.Background).(SolidColorBrush.Color)"));
			storyboard2.Begin(tb, HandoffBehavior.Compose);
		}
	}
}
