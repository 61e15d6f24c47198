using System.Linq;
using braneVan;
using Ratify.Data;
using Ratify.UI;
using TMPro;
using UnityEngine;

namespace Ratify.Player
{
	public static partial class Scenes
	{
		/// <summary>The end of a game: the results, the certificate, and the popup when the server can't be reached.</summary>
		private static void BuildGameOver()
		{
			Kit.Make<GameOverController>("GameOverController");
			var canvas = Kit.Obj("Canvas").AddComponent<Canvas>().transform;
			Kit.Screen<GameOver>("GameOver", canvas);

			// One row of token figures per category
			var certificate = Kit.Screen<Certificate>("Certificate", canvas);
			Kit.Set(certificate, "categories", GameManager.Instance.Database.Get<TokenCategory>().Select(category => new Certificate.CategoryStats
			{
				Category = category,
				Acquired = Kit.Make<TextMeshProUGUI>(category.name + "Acquired", certificate),
				Correct = Kit.Make<TextMeshProUGUI>(category.name + "Correct", certificate),
				Incorrect = Kit.Make<TextMeshProUGUI>(category.name + "Incorrect", certificate),
			}).ToArray());

			Disconnected(Kit.Screen<DisconnectedUploadUI>("DisconnectedUpload", canvas), "The game can't be marked complete: the server cannot be reached.");
		}
	}
}
