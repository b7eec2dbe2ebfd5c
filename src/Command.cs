using System;

/// <summary>
/// A typed line: its first word is the action, the other words its parameters; a message (SendMessage,
/// M) takes the rest of the line as one parameter.
/// </summary>
public class Command {
	public string actor;
	public string action;
	public object[] parametersWithoutAction;

	public Command(string actor_, string line) {
		actor = actor_;
		string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words[0] == SendMessageRule.SEND_MESSAGE || words[0] == SendMessageRule.SEND_MESSAGE_M) {
			words = line.Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		}
		action = words[0];
		parametersWithoutAction = new object[words.Length - 1];
		Array.Copy(words, 1, parametersWithoutAction, 0, words.Length - 1);
	}
}
