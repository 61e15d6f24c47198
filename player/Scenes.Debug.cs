using Pelnono.Debugging;
using Pelnono.Debugging.Internal;
using UnityEngine;
using UnityEngine.UI;

namespace Ratify.Player
{
	public static partial class Scenes
	{
		/// <summary>The development console: DebugConsole finds its main panel by field, each panel its sub-panels
		/// by its m_ChildComponents array; MinimalDebugConsole (the FPS/memory overlay) beside it.</summary>
		private static void BuildDebug(Transform canvas)
		{
			var console = Kit.Obj("DebugConsole", canvas).AddComponent<DebugConsole>();
			// inactive in the scene: DebugConsole turns it on as it wakes
			var visible = Kit.Obj("VisibleGroup", console, false);
			Kit.Set(console, "m_VisibleGroup", visible.transform);
			Kit.Set(console, "m_SummonButton", Kit.Obj("SummonButton", visible.transform).AddComponent<Button>());
			var main = Panel<MainPanelComponent>("MainPanel", visible.transform);
			Kit.Set(console, "m_MainPanel", main);

			var group = Kit.Get<Transform>(main, "m_Group");
			var extended = Panel<ExtendedPanelComponent>("ExtendedPanel", group);
			Children(main, Panel<FrameStatsComponent>("FrameStats", group), Panel<PauseComponent>("Pause", group), extended, Panel<CommandComponent>("Command", group));
			group = Kit.Get<Transform>(extended, "m_Group");
			Children(extended, Grouped(Panel<LogComponent>("Log", group), "m_LogText"), Grouped(Panel<StatsComponent>("Stats", group), "m_KeyText", "m_ValueText"), Panel<DebugObjectComponent>("DebugObjects", group));

			Kit.Make<MinimalDebugConsole>("MinimalDebugConsole", canvas);
		}

		private static T Panel<T>(string name, Transform parent) where T : ConsoleComponent
		{
			var panel = Kit.Make<T>(name, parent);
			Children(panel);
			return panel;
		}

		/// <summary>Moves a panel's texts into its group, so that they hide as it closes.</summary>
		private static T Grouped<T>(T panel, params string[] texts) where T : ConsoleComponent
		{
			foreach (var text in texts)
			{
				Kit.Get<Text>(panel, text).transform.SetParent(Kit.Get<Transform>(panel, "m_Group"), false);
			}
			return panel;
		}

		private static void Children(ConsoleComponent panel, params ConsoleComponent[] children)
		{
			Kit.Set(panel, "m_ChildComponents", children);
		}
	}
}
