/*
 * A leaderboard result model: a named board with an id and ScoreItem rows, each pairing a User
 * with a score and a date.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Beldera.Gameserver.Model {
[Serializable]
public class ScoreItem {
	[SerializeField] public User user;
	public                  int  score;
	public                  DateTime date;
}

public class Leaderboard: IAPIResult  {
     public string name;
     public string id;

     [SerializeField]
     public ScoreItem[] data;


}
}
