/*
 * Builds the game's random village events as data: the constructor fills two lists of EventParam
 * objects, Outside and Global, whose lambdas read and change the shared GameManager.Instance
 * state. Each event pairs an availability check with a dictionary of named scenes, starting from
 * "start", whose buttons name follow-up scenes, each with a float value, plus optional costs,
 * rewards, notifications and an onLoad action. Scene actions change buildings, stores, workers or
 * saved data and then broadcast refresh messages. Several onLoad actions call killVillagers, which
 * lowers the population and then removes workers until the assigned workers fit the remaining
 * people.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Describes one event: a display title, an image file name, an availability predicate and the
/// scenes that make up the event.
/// </summary>
public class EventParam {
	public string title;
	public string imagefile;
	/// <summary>
	/// Each predicate here takes no arguments and reads global state, so the same event can become
	/// available or unavailable as the game changes.
	/// </summary>
	public isAvailableDelegate isAvailable;
	/// <summary>
	/// Scenes are keyed by name; every event below defines "start", and buttons lead to other keys
	/// in this dictionary or to "end", which no event defines as a scene.
	/// </summary>
	public Dictionary<string, scenesParam> scenes;

	public delegate bool isAvailableDelegate ();
}

/// <summary>
/// Holds the event definitions; the scene lambdas capture this instance so their onLoad actions can
/// call the private killVillagers helper.
/// </summary>
public class EventsOustide {
	/// <summary>
	/// Events whose predicates all require the Outside module to be active.
	/// </summary>
	public List<EventParam> Outside;
	public List<EventParam> Global;

	public EventsOustide () {

		// Every predicate in this list begins with the Outside module check and then adds its own
		// thresholds.
		Outside = new List<EventParam> () {
			new EventParam () {
				title = "A Ruined Trap",
				imagefile = "village1_ruined_traps",
				isAvailable = () => {
					// Needs more than five traps, so the range computed in onLoad below always has
					// room for at least one destroyed trap.
					return	GameManager.Instance.activeModule == ActiveModule.Outside &&
							GameManager.Instance.getBuilding ("trap") > 5;
				},
				scenes = new Dictionary<string, scenesParam> {
					{ "start", new scenesParam () {
							text = new string[] {
								"some traps have been torn apart.",
								"large prints lead away, into the forest."
							},
							onLoad = () => {
								// The int overload of Random.Range excludes its upper bound, and
								// the cast truncates: with 6 traps, 6 * 0.6 = 3.6 becomes 3, so 1
								// or 2 traps are lost; with 10 traps the bound is 6, giving 1 to
								// 5.
								long num = UnityEngine.Random.Range (1, ( int )( GameManager.Instance.getBuilding ("trap") * 0.6f));
								// A negative amount lowers the trap count.
								GameManager.Instance.addBuilding ("trap", -num);
								// The broadcasts run after the count changes, so listeners that
								// redraw the village, trap button and build pop-up read the new
								// total.
								SpongeUtils.BroadcastAll ("updateVillage");
								SpongeUtils.BroadcastAll ("updateTrapButton");
								SpongeUtils.BroadcastAll ("updatebuildPopUpForBroadcast", "build");
							},
							notification = "some traps have been destroyed",
							blink = true,
							buttons = new Dictionary<string, Buttons> () {
								{ "track them", new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "nothing", 0.5f },
											{ "catch", 1f }
										}
									}
								},
								{ "ignore them", new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "end", 1f }
										}
									}
								}
							}
						}
					},
					{ "nothing", new scenesParam () {
							text = new string[] {
								"the tracks disappear after just a few minutes.",
								"the forest is silent."
							},
							buttons = new Dictionary<string, Buttons> () {
								{ "go home", new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "end", 1f }
										}
									}
								}
							}
						}
					},
					{ "catch", new scenesParam () {
							text = new string[] {
								"not far from the village lies a large beast, its fur matted with blood.",
								"it puts up little resistance before the knife."
							},
							reward = new Dictionary<string, float> {
								{ "fur", 100f },
								{ "meat", 100f },
								{ "teeth", 10f }
							},
							buttons = new Dictionary<string, Buttons> () {
								{ "go home", new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "end", 1f }
										}
									}
								}
							}
						}
					}
				}
			},
			new EventParam () {
				title = "Fire",
				imagefile = "village6_fire",
				isAvailable = () => {
					// Fire needs more than 10000 wood and more than 30 huts, so losing one hut
					// never drops the hut count below 30.
					return	GameManager.Instance.activeModule == ActiveModule.Outside &&
							GameManager.Instance.getStore ("wood") > 10000 &&
							GameManager.Instance.getBuilding ("hut") > 30;
				},
				scenes = new Dictionary<string, scenesParam> {
					{ "start", new scenesParam () {
							text = new string[] {
								"a fire rampages through one of the huts, destroying it.",
								"all residents in the hut perished in the fire."
							},
							notification = "a fire has started",
							blink = true,
							onLoad = () => {
								// Four villagers are killed regardless of how many live in the
								// hut.
								killVillagers (4);
								GameManager.Instance.addBuilding ("hut", -1);
								// Refreshes the build pop-up so the lost hut is reflected.
								SpongeUtils.BroadcastAll ("updatebuildPopUpForBroadcast", "build");
							},
							buttons = new Dictionary<string, Buttons> () {
								{ "mourn", new Buttons () {
										notification = "some villagers have died",
										nextScene = new Dictionary<string, float> () {
											{ "end", 1f }
										}
									}
								}
							}
						}
					}
				}
			},
			new EventParam () {
				title = "Sickness",
				imagefile = "village4_sickness",
				isAvailable = () => {
					// Only offered when there is at least one medicine, so the "1 medicine"
					// button's cost can be paid when the event starts.
					return	GameManager.Instance.activeModule == ActiveModule.Outside &&
							GameManager.Instance.getGame ("population") > 10 &&
							GameManager.Instance.getStore ("medicine") > 0;
				},
				scenes = new Dictionary<string, scenesParam> {
					{ "start", new scenesParam () {
							text = new string[] {
								"a sickness is spreading through the village.",
								"medicine is needed immediately."
							},
							blink = true,
							buttons = new Dictionary<string, Buttons> () {
								{ "1 medicine", new Buttons () {
										cost = new Dictionary<string, long> () {
											{ "medicine", 1 }
										},
										nextScene = new Dictionary<string, float> () {
											{ "healed", 1f }
										}
									}
								},
								{ "ignore it", new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "death", 1f }
										}
									}
								}
							}
						}
					},
					{ "healed", new scenesParam () {
							text = new string[] {
								"the sickness is cured in time."
							},
							buttons = new Dictionary<string, Buttons> () {
								{ "go home", new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "end", 1f }
										}
									}
								}
							}
						}
					},
					{ "death", new scenesParam () {
							text = new string[] {
								"the sickness spreads through the village.",
								"the days are spent with burials.",
								"the nights are rent with screams."
							},
							onLoad = () => {
								// Kills 1 to 20 villagers, because the int upper bound of
								// Random.Range is excluded.
								killVillagers (UnityEngine.Random.Range (1, 21));
							},
							buttons = new Dictionary<string, Buttons> () {
								{ "go home", new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "end", 1f }
										}
									}
								}
							}
						}
					}
				}
			},
			new EventParam () {
				title = "Plague",
				imagefile = "village5_epidemic",
				isAvailable = () => {
					// Needs more than 50 people and some medicine; the "buy medicine" button
					// trades 70 scales and 50 teeth for one medicine and names no next scene.
					return	GameManager.Instance.activeModule == ActiveModule.Outside &&
							GameManager.Instance.getGame ("population") > 50 &&
							GameManager.Instance.getStore ("medicine") > 0;
				},
				scenes = new Dictionary<string, scenesParam> {
					{ "start", new scenesParam () {
							text = new string[] {
								"a terrible plague is spreading fast through the village.",
								"medicine is needed immediately."
							},
							blink = true,
							buttons = new Dictionary<string, Buttons> () {
								{ "buy medicine", new Buttons () {
										cost = new Dictionary<string, long> () {
											{ "scales", 70 },
											{ "teeth", 50 }
										},
										reward = new Dictionary<string, float> () {
											{ "medicine", 1 },
										}
									}
								},
								{ "5 medicine", new Buttons () {
										cost = new Dictionary<string, long> () {
											{ "medicine", 5 },
										},
										nextScene = new Dictionary<string, float> () {
											{ "healed", 1f }
										}
									}
								},
								{ "do nothing", new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "death", 1f }
										}
									}
								}
							}
						}
					},
					{ "healed", new scenesParam () {
							text = new string[] {
								"the plague is kept from spreading.",
								"only a few die.",
								"the rest bury them."
							},
							buttons = new Dictionary<string, Buttons> () {
								{ "go home", new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "end", 1f }
										}
									}
								}
							}
						}
					},
					{ "death", new scenesParam () {
							text = new string[] {
								"the plague rips through the village.",
								"the nights are rent with screams.",
								"the only hope is a quick death."
							},
							onLoad = () => {
								// Kills 10 to 80 villagers; the upper bound 81 is excluded.
								killVillagers (UnityEngine.Random.Range (10, 81));
							},
							buttons = new Dictionary<string, Buttons> () {
								{ "go home", new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "end", 1f }
										}
									}
								}
							}
						}
					}
				}
			},
			new EventParam () {
				title = "A Beast Attack",
				imagefile = "village2_beast_attack",
				isAvailable = () => {
					// Requires only more than 30 people, with no store or building check.
					return	GameManager.Instance.activeModule == ActiveModule.Outside &&
							GameManager.Instance.getGame ("population") > 30;
				},
				scenes = new Dictionary<string, scenesParam> {
					{ "start", new scenesParam () {
							text = new string[] {
								"a pack of snarling beasts pours out of the trees.",
								"the fight is short and bloody, but the beasts are repelled.",
								"the villagers retreat to mourn the dead."
							},
							onLoad = () => {
								// Kills 1 to 10 villagers before the fixed reward of fur, meat and
								// teeth.
								killVillagers (UnityEngine.Random.Range (1, 11));
							},
							reward = new Dictionary<string, float> {
								{ "fur", 100f },
								{ "meat", 100f },
								{ "teeth", 10f }
							},
							blink = true,
							buttons = new Dictionary<string, Buttons> () {
								{ "go home", new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "end", 1f }
										}
									}
								}
							}
						}
					}
				}
			},
			new EventParam () {
				title = "A Military Raid",
				imagefile = "village3_soldier_attack",
				isAvailable = () => {
					// Only the presence of the "cityCleared" key is checked, not its value.
					return	GameManager.Instance.activeModule == ActiveModule.Outside &&
							GameManager.Instance.getGame ("population") > 0 &&
							GameManager.Instance.game.ContainsKey ("cityCleared");
				},
				scenes = new Dictionary<string, scenesParam> {
					{ "start", new scenesParam () {
							text = new string[] {
								"a gunshot rings through the trees.",
								"well armed men charge out of the forest, firing into the crowd.",
								"after a skirmish they are driven away, but not without losses."
							},
							onLoad = () => {
								// Kills 1 to 40 villagers; 41 is excluded.
								killVillagers (UnityEngine.Random.Range (1, 41));
							},
							reward = new Dictionary<string, float> {
								{ "bullets", 10f },
								{ "cured meat", 50f }
							},
							blink = true,
							buttons = new Dictionary<string, Buttons> () {
								{ "go home", new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "end", 1f }
										}
									}
								}
							}
						}
					}
				}
			}
		};

		// Events that can also run when no module is active.
		Global = new List<EventParam> () {
			new EventParam () {
				title = "The Thief",
				imagefile = "outside1_the_thief",
				isAvailable = () => {
					// The parentheses make the module test an either-or, and the "thieves" key is
					// required in both cases.
					return (GameManager.Instance.activeModule == ActiveModule.None ||
					 GameManager.Instance.activeModule == ActiveModule.Outside) &&
					 GameManager.Instance.game.ContainsKey ("thieves");
				},
				scenes = new Dictionary<string, scenesParam> {
					{ "start" , new scenesParam () {
							text = new string[] {
								"the villagers caught a filthy man out of the store room.",
								"says he was rummaging through the supplies.",
								"say he should be strung up as an example."
							},
							notification = "a thief is caught",
							blink = true,
							buttons = new Dictionary<string, Buttons> () {
								{ "hang him" , new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "hang", 1f }
										}
									}
								},
								{ "spare him" , new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "spare", 1f }
										}
									}
								}
							}
						}
					},
					{ "hang" , new scenesParam () {
							text = new string[] {
								"the villagers hang the thief high in front of the storage.",
								"the point must have been made. In the next few days, " +
								"the missing supplies were returned."
							},
							onLoad = () => {
								// Removing the key, saving and broadcasting happen only when the
								// key exists, so a second resolution does not resend
								// RemoveThievesIncome.
								if (GameManager.Instance.game.ContainsKey ("thieves")) {
									GameManager.Instance.game.Remove ("thieves");
									// The whole game dictionary is serialized to JSON and stored,
									// so the removal survives a reload.
									EncryptedPlayerPrefs.SetString ("game", Json.Serialize (GameManager.Instance.game));
									SpongeUtils.BroadcastAll ("RemoveThievesIncome");
								}
								// Stolen goods go back into the store before the dictionary is
								// cleared; reversing these two steps would return nothing.
								GameManager.Instance.addStoreM (GameManager.Instance.stolen);
								GameManager.Instance.stolen.Clear ();
								// Saves the now empty stolen dictionary so the goods are not
								// restored again after a reload.
								EncryptedPlayerPrefs.SetString ("stolen", Json.Serialize (GameManager.Instance.stolen));
							},
							buttons = new Dictionary<string, Buttons> () {
								{ "leave" , new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "end", 1f }
										}
									}
								}
							}
						}
					},
					{ "spare" , new scenesParam () {
							text = new string[] {
								"the man says he's grateful and won't come back ever again.",
								"the thief shared what he knows about sneaking-in before he left."
							},
							onLoad = () => {
								// Same guarded removal and save as the hang scene, so the thieves
								// flag ends whichever choice is made.
								if (GameManager.Instance.game.ContainsKey ("thieves")) {
									GameManager.Instance.game.Remove ("thieves");
									EncryptedPlayerPrefs.SetString ("game", Json.Serialize (GameManager.Instance.game));
									SpongeUtils.BroadcastAll ("RemoveThievesIncome");
								}
								// Sparing grants the stealthy perk instead of returning the goods.
								GameManager.Instance.addPerk ("stealthy");
								// Clearing without adding to the store means the stolen goods are
								// lost on this path.
								GameManager.Instance.stolen.Clear ();
								EncryptedPlayerPrefs.SetString ("stolen", Json.Serialize (GameManager.Instance.stolen));
							},
							buttons = new Dictionary<string, Buttons> () {
								{ "leave" , new Buttons () {
										nextScene = new Dictionary<string, float> () {
											{ "end", 1f }
										}
									}
								}
							}
						}
					}
				}
			}
		};
	}

	/// <summary>
	/// Removes num people and then takes away workers until the number of assigned workers no
	/// longer exceeds the population.
	/// </summary>
	void killVillagers (int num) {
		GameManager.Instance.addGame ("population", num * -1);
		// population becomes the number of people left without a job once every worker count is
		// subtracted.
		long population = GameManager.Instance.getGame ("population");
		foreach (string key in GameManager.Instance.workers.Keys) {
			population -= GameManager.Instance.workers [key];
		}
		// A negative value means more workers are assigned than people remain; its size is the
		// number of jobs to empty.
		if (population < 0) {
			long excess = -population;
			// Iterating over a copy keeps the loop valid even if addWoker changes the workers
			// dictionary, while each count is still read from the live dictionary.
			Dictionary<string, long> wokers = new Dictionary<string, long> (GameManager.Instance.workers);
			foreach (string key in wokers.Keys) {
				long val = GameManager.Instance.workers [key];
				// Jobs are emptied in the copy's enumeration order; with 10 people and workers of
				// 6 and 7, the excess is 3, so the first job, holding 6, loses 3 and the loop
				// stops.
				if (val < excess) {
					excess -= val;
					// The whole job is emptied and the rest of the excess moves on to the next
					// job.
					GameManager.Instance.addWoker (key, -val);
				} else {
					// When val equals excess, this branch also empties the job exactly.
					// The loop stops once the excess is used up.
					GameManager.Instance.addWoker (key, -excess);
					break;
				}
			}
		}
	}
}
