using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AlmeFen;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Session;

// Census section D: the developer tools (battle test scene, data converter, FPS overlay) and the
// AlmeFen asset-bundle library's samples, each run from its scene; GUI buttons by tap gui:<label>.
[Collection("engine")]
public class Jobs_Tools
{
	const string Editor = Popup + "Popup_EditorTest/main_Obj/";
	const string Character = Editor + "info/characterInfo/";
	const string Textures = "Assets/AlmeFen/Samples/Textures/";

	// A sample from its scene; AlmeFen keeps its index in statics, empty when a program starts.
	static Session Sample(string scene, string scenario = null)
	{
		Manager.packData = new Manager.Pack();
		Manager.packDictionary.Clear();
		return new Session(scenario, scene);
	}

	[Fact] // D: GameplayTest, Gameplay_Test, GameplayTestManager, Popup_EditorTest, EditorTest_Character, StatDisplay
	public void F1_in_a_battle_opens_the_test_editor_whose_saved_party_fights_the_stage()
	{
		using var game = InStages();
		game.Do("tap " + Main + "Stage_Main/leftArrowObj", "wait 2", "tap " + Main + "Stage_Main/s1001", "wait 2",
			"tap " + Popup + "Popup_EnterStageConfirm/enterStageBtnObj", "wait 3",
			"tap " + Popup + "Popup_SelectedFriendSupport/confirmBtnObj", "wait 5", "key F1", "wait 8");
		Assert.Equal("GameplayTest", SceneManager.GetActiveScene().name);

		game.Do("tap " + Editor + "top_Obj/character_Frames[0]", "wait 1", "type " + Character + "id_Field 105",
			"type " + Character + "level_Field 30", "type " + Character + "star_Field 12", "type " + Character + "quality_Field 3");
		// a star above 10 is put back to 1
		Assert.Contains("star_Field  input=\"1\"", game.Show(Character));
		game.Do("tap " + Character + "load_Obj", "wait 1", "tap " + Editor + "info/detailInfo/cancel_Obj", "wait 1");
		string party = PlayerPrefs.GetString("party");
		Assert.Contains("\"level\":30", party);
		Assert.Contains("\"id\":\"105\"", party);

		// F1 hides the editor and shows it again
		game.Do("key F1", "wait 1");
		Assert.DoesNotContain("main_Obj", game.Show(Popup + "Popup_EditorTest"));
		game.Do("key F1", "wait 1", "tap " + Editor + "top_Obj/start_btn", "wait 5");
		string battle = game.Show(Main + "Gameplay_Main");
		Assert.Contains("Gameplay_Main/105/quality_Text  \"+3\"", battle);
		Assert.DoesNotContain("Gameplay_Main/101", battle);
		// StatDisplay, put on a fighter as a developer does in the editor, follows its numbers
		StatDisplay stats = Object.FindObjectsOfType<BasicAI>().Single(ai => ai.ID == "105").gameObject.AddComponent<StatDisplay>();
		game.Do("wait 1");
		Assert.True(stats.maxHP > 0 && stats.HP > 0 && stats.HPPct <= 100);
		Assert.True(stats.patk > 0);
		Assert.DoesNotContain("StatDisplay", game.Output.ToString());

		// the battle's end brings the editor back
		game.Do("wait 60");
		Assert.Contains(Editor + "top_Obj/start_btn", game.Show(Popup));
	}

	[Fact] // D: ConvertData
	public void ConvertData_converts_master_and_trans_data_then_refreshes_one_at_a_time()
	{
		using var game = new Session(null, "ConvertData");
		game.Do("wait 1");
		Assert.Contains("status_Text  \"可以開始轉了\"", game.Show("ConvertData"));
		// a second button while one conversion runs is ignored
		game.Do("tap ConvertData/master_Obj", "tap ConvertData/trans_Obj", "wait 2");
		Assert.Contains("status_Text  \"轉檔成功\"", game.Show("ConvertData"));
		game.Do("tap ConvertData/trans_Obj", "wait 2");
		string log = game.Output.ToString();
		Assert.Equal(1, Count(log, "GET /api/DataConvert/convert_master_data 200"));
		Assert.Equal(1, Count(log, "GET /api/DataConvert/convert_trans_data 200"));
		Assert.Equal(2, Count(log, "GET /api/DataConvert/Refresh 200"));
	}

	[Fact] // D: FPSDisplay
	public void FPSDisplay_shows_the_frame_time()
	{
		using var game = new Session(null, "FPSDisplay");
		game.Do("wait 3");
		Assert.Contains("gui: label \"33.3 ms (30 fps)\"", game.Show());
	}

	[Fact] // D: Sample1, asking list version 2.2.8
	public void Sample1_loads_the_texture_folder_and_releases_it()
	{
		using var game = Sample("Sample1", "assets-2.2.8");
		game.Do("wait 1", "tap gui:Load", "wait 1");
		Assert.Contains("gui: texture a\ngui: texture b\ngui: texture c\ngui: button \"Load\"", game.Show());
		Assert.Equal(3, game.Count("placeholder bundle"));
		game.Do("tap gui:Release", "wait 1");
		Assert.False(Manager.GetData(Textures + "a.png").IsLoaded);
		Assert.Equal(Data.State.Exists, Manager.GetData(Textures + "c.png").state);

		// the server's list has another version: one fresh download, then the error
		using var other = Sample("Sample1");
		other.Do("wait 3");
		Assert.Contains("gui: label \"AlmeFen.Exception [code:Parse] \"", other.Show());
		Assert.Equal(2, other.Count("GET /contents/dev/devuser/AssetBundleList.txt.gz"));
	}

	[Fact] // D: Sample2
	public void Sample2_loads_and_releases_each_texture_on_its_own()
	{
		using var game = Sample("Sample2");
		game.Do("wait 1");
		Assert.Contains("gui: button \"LoadA\"\ngui: button \"LoadB\"\ngui: button \"LoadC\"", game.Show());
		game.Do("tap gui:LoadA", "wait 1", "tap gui:LoadC", "wait 1");
		string screen = game.Show();
		Assert.Contains("gui: texture a\ngui: button \"ReleaseA\"\ngui: button \"LoadB\"\ngui: texture c\ngui: button \"ReleaseC\"", screen);
		game.Do("tap gui:ReleaseA", "wait 1");
		Assert.False(Manager.GetData(Textures + "a.png").IsLoaded);
		Assert.True(Manager.GetData(Textures + "c.png").IsLoaded);
		Assert.DoesNotContain("Textures/b.png", game.Output.ToString());
	}

	[Fact] // D: Sample3, SampleTexture
	public void Sample3_fills_a_grid_of_tiles_each_showing_one_of_the_textures()
	{
		using var game = Sample("Sample3");
		game.Do("wait 2");
		string[] tiles = game.Show().Split('\n').Where(l => l.StartsWith("gui: texture ")).ToArray();
		int total = tiles.Sum(l => { Match m = Regex.Match(l, @"\(x(\d+)\)$"); return m.Success ? int.Parse(m.Groups[1].Value) : 1; });
		Assert.Equal(600, total);
		Assert.All(tiles, l => Assert.Matches(@"^gui: texture [abc]( |$)", l));
		Assert.Contains("Sample3/texture_19_29", game.Show("Sample3"));
		Assert.Equal(3, game.Count("placeholder bundle"));
	}

	[Fact] // D: Sample4
	public void Sample4_removes_the_cache()
	{
		using var game = Sample("Sample4");
		Directory.CreateDirectory(Manager.AssetPath + Textures);
		File.WriteAllText(Manager.AssetPath + Textures + "a.png", "Assets/AlmeFen/Samples/Textures/a.png\n");
		game.Do("wait 1", "tap gui:RemoveCaches", "wait 1");
		Assert.False(Directory.Exists(Manager.AssetPath));
	}

	[Fact] // D: Sample5
	public void Sample5_downloads_the_folder_then_loads_and_force_releases_it()
	{
		using var game = Sample("Sample5");
		game.Do("wait 1", "tap gui:Download", "wait 1");
		Assert.True(File.Exists(Manager.AssetPath + Textures + "b.png"));
		Assert.DoesNotContain("gui: texture", game.Show());
		game.Do("tap gui:Load", "wait 1");
		Assert.Contains("gui: texture a\ngui: texture b\ngui: texture c", game.Show());
		// the files came from the cache, not again from the host
		Assert.Equal(3, game.Count("placeholder bundle"));
		game.Do("tap gui:Release", "wait 1");
		Assert.DoesNotContain("gui: texture", game.Show());
	}

	[Fact] // D: Sample6
	public void Sample6_loads_a_texture_through_its_own_loader_and_force_releases_it()
	{
		using var game = Sample("Sample6");
		game.Do("wait 1", "tap gui:LoadA", "wait 1");
		Assert.Contains("gui: texture a (x2)\ngui: button \"ReleaseA\"", game.Show());
		Assert.Contains("[AlmeFen] load Assets/AlmeFen/Samples/Textures/a.png", game.Output.ToString());
		Assert.Empty(Object.FindObjectsOfType<SimplexLoader>());
		game.Do("tap gui:ReleaseA", "wait 1");
		Assert.Contains("gui: button \"LoadA\"", game.Show());
	}
}
