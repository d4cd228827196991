using Xunit;

public class CombatIntegrityTests
{
	[Fact]
	public void ValueChangedBehindItsBackSetsTheFlag()
	{
		var integrity = new CombatIntegrity();
		integrity.Init();
		integrity.IsIntegrityValue("CB", 0, 3);
		Assert.False(integrity.isChangedValue);

		// the combo was set to 9 without going through the check: 9 is not the recorded 3
		integrity.IsIntegrityValue("CB", 9, 10);
		Assert.True(integrity.isChangedValue);
	}
}
