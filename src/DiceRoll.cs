/// <summary>
/// The outcome of one roll: the value of each die in the order rolled, and their sum.
/// </summary>
public class DiceRoll {
	public int[] result;
	public int sum;

	public DiceRoll(int[] result_) {
		result = result_;
		sum = 0;
		foreach (int value in result) {
			sum += value;
		}
	}
}
