/*
 * The game's parser reads literal JSON into its response, inventory, monster and player types. The
 * checks cover how enum strings, long numbers, deck slots and the nickname come out.
 */
using System;
using System.Text;
using Xunit;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

/// <summary>The server's JSON read into the game's own data types.</summary>
public class ModelJsonTests : EngineTest
{
	[Fact]
	public void AResponseIsReadIntoEnumsLongsAndTheDecodedNickname()
	{
		var response = JsonParser.Parse<ApiResponse<Inventory>>(
			"{\"code\":200,\"result\":{\"monsters\":[{\"playerMonsterNum\":7,\"monsterType\":\"FIGHTER\",\"monsterGrade\":\"a\"," +
			"\"monsterDecks\":[{\"deckType\":\"COMBAT2\",\"deckNum\":3}]}]}}");
		Monster monster = response.result.monsters[0];
		Assert.Equal(7L, monster.playerMonsterNum);
		Assert.Equal(MonsterType.FIGHTER, monster.monsterType);
		// The grade arrives in lower case and still reads as MonsterGrade.A.
		Assert.Equal(MonsterGrade.A, monster.monsterGrade);
		Assert.Equal(3, monster.GetSlotNumber(DeckType.COMBAT2));
		Assert.True(monster.isCombatMonster);

		// The nickname travels as Base64 of its UTF-8 bytes, so a non-ASCII name shows that it
		// comes back as the original text after saving and finding the player.
		string nick = Convert.ToBase64String(Encoding.UTF8.GetBytes("Åsa"));
		SessionUtil.SavePlayer(JsonParser.Parse<Player>("{\"nickname\":\"" + nick + "\",\"tutorialStatus\":\"COMPLETE\",\"level\":12}"));
		Assert.Equal("Åsa", SessionUtil.FindPlayer().nickname);
		Assert.Equal(TutorialStatus.COMPLETE, SessionUtil.FindPlayer().tutorialStatus);
		// SavePlayer puts the player in the static session, so it is cleared here for the tests
		// that follow.
		Constant.CurrentPlayer = null;
	}

	[Fact]
	public void AnUnknownEnumStringIsRefused()
	{
		Assert.ThrowsAny<Exception>(() => JsonParser.Parse<Monster>("{\"monsterType\":\"DRAGON\"}"));
	}
}
