/*
 * Purchase and transaction calls each pack their arguments into a dictionary under fixed keys and
 * hand it, with an event name, to LogEvent, which writes one line to Unity's log.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The engine's analytics; the analytics service is not here, so each event is logged with its data.
public class GameEngineAnalytics : GameEngineSingleton<GameEngineAnalytics> {
	public void LogEvent(string eventName, Dictionary<string, object> data) {
		// Pairs print as key, colon and value, comma-separated in braces: a purchase success for
		// coins gives Analytics: Purchase Success {Product: coins}.
		Debug.Log("Analytics: " + eventName + " {" + string.Join(", ", data.Select(d => d.Key + ": " + d.Value)) + "}");
	}

	public void TrackTransaction(string productId, decimal price, string currency, string receipt, string signature) {
		LogEvent("Transaction", new Dictionary<string, object> {{"Product", productId}, {"Price", price}, {"Currency", currency}, {"Receipt", receipt}, {"Signature", signature}});
	}

	public void PurchaseSuccess(string productId) {
		LogEvent("Purchase Success", new Dictionary<string, object> {{"Product", productId}});
	}

	public void PurchaseFailed(string productId, string error, int response) {
		LogEvent("Purchase Failed", new Dictionary<string, object> {{"Product", productId}, {"Error", error}, {"Response", response}});
	}
}
