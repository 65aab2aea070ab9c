/*
 * Checks ApiGenerator.JSONPopulate, which turns a reply's JSON into the reply class asked for and
 * tells an optional callback whether that worked: keyed tables keep their entries in reply order,
 * nested objects, arrays and arrays of arrays are filled, and broken or empty JSON gives null and
 * false.
 */
using APIClass;
using ElneRo;
using Xunit;

// Every server reply reaches the game through ApiGenerator.JSONPopulate.
[Collection("engine")]
public class ApiGeneratorTests
{
	[Fact]
	public void JSONPopulate_fills_tables_nested_replies_obscured_fields_and_arrays()
	{
		Engine.Boot();
		bool? ok = null;
		// unit_data is keyed by the reply's id strings: GetData looks an entry up by key, while
		// GetDataByIndex and GetKeyByIndex look it up by position.
		var units = (Player_Unit)ApiGenerator.Instance.JSONPopulate(
			"{\"unit_data\":{\"1001\":{\"lv\":12,\"star_lv\":3,\"fate\":[\"a\",\"b\"],\"equip_info\":[[1,2],[3]],\"soul_info\":\"s1\"}," +
			"\"1002\":{\"lv\":7,\"skill_info\":[4,5,6]}}}",
			typeof(Player_Unit), s => ok = s);
		Assert.True(ok);
		Assert.Equal(2, units.unit_data.Count);
		Player_Unit.Unit_Data first = units.unit_data.GetData("1001");
		Assert.Equal(12, (int)first.lv);
		Assert.Equal(3, (int)first.star_lv);
		Assert.Equal("b", (string)first.fate[1]);
		Assert.Equal(2, first.equip_info[0].Length);
		Assert.Equal(3, (int)first.equip_info[1][0]);
		Assert.Equal("s1", (string)first.soul_info);
		// Position 1 is 1002, the second entry in the JSON, so the table keeps reply order.
		Assert.Equal(6, (int)units.unit_data.GetDataByIndex(1).skill_info[2]);
		Assert.Equal("1002", units.unit_data.GetKeyByIndex(1));

		// A nested object whose field shares its own name still fills.
		var buy = (Player_Query_Buy_Ap)ApiGenerator.Instance.JSONPopulate(
			"{\"buy_ap_count\":{\"vip_level\":2,\"buy_ap_count\":5}}", typeof(Player_Query_Buy_Ap));
		Assert.Equal(2, buy.buy_ap_count.vip_level);
		Assert.Equal(5, buy.buy_ap_count.buy_ap_count);

		var items = (Player_Item)ApiGenerator.Instance.JSONPopulate("{\"item_data\":{\"10\":3,\"11\":0}}", typeof(Player_Item));
		Assert.Equal(3, items.item_data["10"]);
	}

	/// <summary>
	/// Truncated JSON and an object with none of the class's fields both count as failure.
	/// </summary>
	[Theory]
	[InlineData("{\"unit_data\":{\"1001\":")]
	[InlineData("{}")]
	public void JSONPopulate_reports_false_and_null_for_empty_or_broken_json(string json)
	{
		Engine.Boot();
		bool? ok = null;
		object result = ApiGenerator.Instance.JSONPopulate(json, typeof(Player_Unit), s => ok = s);
		Assert.Null(result);
		Assert.False(ok);
	}
}
