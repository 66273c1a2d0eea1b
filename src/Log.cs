/*
 * Wraps each message in a rich-text color tag for Debug.Log.
 */
using UnityEngine;

public static class Log {
	public static void Green(string message){
		Debug.Log("<color=green>" + message + "</color>");
	}

	public static void Red(string message){
		Debug.Log("<color=red>" + message + "</color>");
	}

	public static void White(string message){
		Debug.Log("<color=white>" + message + "</color>");
	}
}
