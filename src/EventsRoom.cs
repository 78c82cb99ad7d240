/*
 * Defines the random encounters that can occur while the room module is active, each written as
 * nested data rather than as its own class. The constructor fills one list with event definitions.
 * Each definition carries an availability predicate and a dictionary of scenes entered at "start".
 * Each scene's buttons list resource costs, rewards, follow-on scenes and optional callbacks. All
 * shared state is on GameManager.Instance: resource counts through getStore, addStore and
 * addStoreM, progress values through getGame and addGame, and perks through addPerk. The delegates
 * are only stored at construction, so every check and payout reads the game state when it is
 * invoked, not when the list is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds the catalogue of room events; its only member besides the list is the constructor, so all
/// it offers is the populated Room list.
/// </summary>
public class EventsRoom{
    /// <summary>
    /// Public and mutable, so callers can read or change the catalogue after construction. It ends
    /// up with ten events in insertion order. Two events share the title "Noises" and two share
    /// "The Mysterious Wanderer", so titles are not unique keys, while every imagefile value
    /// differs.
    /// </summary>
    public List<EventParam> Room;

    /// <summary>
    /// Builds the whole catalogue in one pass and reads no game state itself, since every condition
    /// and effect is wrapped in a delegate that runs later. Every event's scene graph begins at
    /// "start", and "end" is used only as a nextScene target: no event defines a scene under that
    /// key.
    /// </summary>
    public EventsRoom() {
        // A new list per construction, so separate EventsRoom instances hold separate lists,
        // though all their delegates act on the same GameManager.Instance.
        Room = new List<EventParam>();

        // The Nomad
        Room.Add(new EventParam {
            title="The Nomad",
            imagefile = "room1_the_nomad",
            isAvailable = delegate {
                // The nomad needs a positive fur count, not just a fur entry: getStore("fur") > 0
                // rejects a stored zero, whereas the beggar and the fur wanderer only test
                // ContainsKey. Every trade here is paid at least partly in fur. The compass
                // button's available delegate turns false once the compass store reaches 1, and
                // choosing that button also broadcasts "openPath".
                return (GameManager.Instance.activeModule == ActiveModule.Room && GameManager.Instance.getStore("fur")>0);
            },
            scenes = new Dictionary<string, scenesParam>
            {
                { "start", new scenesParam {
                    text=new string[] {
                        "a nomad shuffles into view, laden with makeshift bags bound with rough twine.",
                        "won't say from where he came, but it's clear that he's not staying."
                    },
                    notification="a nomad arrives, looking to trade",
                    blink=true,
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "buy scales", new Buttons{
                            cost = new Dictionary<string, long>{
                                {"fur", 10}
                            },
                            reward = new Dictionary<string, float>{
                                {"scales", 1}
                            }
                        }},
                        { "buy teeth", new Buttons{
                            cost = new Dictionary<string, long>{
                                {"fur", 20}
                            },
                            reward = new Dictionary<string, float>{
                                {"teeth", 1}
                            }
                        }},
                        { "buy bait", new Buttons{
                            cost = new Dictionary<string, long>{
                                {"fur", 5}
                            },
                            reward = new Dictionary<string, float>{
                                {"bait", 1}
                            },
                            notification = "traps are more effective with bait."
                        }},
                        { "buy compass", new Buttons{
                            available = delegate {return GameManager.Instance.getStore("compass") < 1;},
                            cost = new Dictionary<string, long>{
                                {"fur", 50},
                                {"scales", 15},
                                {"teeth", 5}
                            },
                            reward = new Dictionary<string, float>{
                                {"compass", 1}
                            },
                            notification = "the old compass is dented and dusty, but it looks to work.",
                            onChoose = delegate { SpongeUtils.BroadcastAll("openPath"); }
                        }},
                        { "say goodbye", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }}
            }
        });

        // through the walls
        Room.Add(new EventParam {
            title="Noises",
            imagefile = "room2_noises_outside",
            isAvailable = delegate {
                // True whenever a wood entry exists, even one holding 0. "investigate" names two
                // outcomes, "stuff" with value 0.6 and "nothing" with value 1. "stuff" pays a flat
                // 100 wood and 10 fur through its reward field, while "nothing" pays nothing. The
                // event below uses exactly the same condition and title.
                return (GameManager.Instance.activeModule == ActiveModule.Room && GameManager.Instance.stores.ContainsKey("wood"));
            },
            scenes = new Dictionary<string, scenesParam>
            {
                { "start", new scenesParam {
                    text=new string[] {
                        "through the walls, shuffling noises can be heard.",
                        "can't tell what they're up to."
                    },
                    notification="strange noises can be heard through the walls",
                    blink=true,
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "investigate", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                { "stuff" , 0.6f },
                                { "nothing" , 1 }
                            }
                        }},
                        { "ignore them", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "nothing", new scenesParam {
                    text=new string[] {
                        "vague shapes move, just out of sight.",
                        "the sounds stop."
                    },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "go back inside", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "stuff", new scenesParam {
                    reward = new Dictionary<string, float> {
                        {"wood", 100}, {"fur", 10}
                    },
                    text=new string[] {
                        "a bundle of sticks lies just beyond the threshold, wrapped in coarse furs.",
                        "the night is silent."
                    },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "go back inside", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }}
            }
        });

        // inside, strange noises
        Room.Add(new EventParam {
            title="Noises",
            imagefile = "room3_noises_inside",
            isAvailable = delegate {
                // Same availability test as the outdoor noises event, so the two are offered under
                // identical conditions. Its three result scenes each compute their payout in
                // onLoad, so the amounts depend on the wood held when that scene loads, not when
                // the event started.
                return (GameManager.Instance.activeModule == ActiveModule.Room && GameManager.Instance.stores.ContainsKey("wood"));
            },
            scenes = new Dictionary<string, scenesParam>
            {
                { "start", new scenesParam {
                    text=new string[] {
                        "scratching noises can be heard from the store room.",
                        "something's in there."
                    },
                    notification="something's in the store room",
                    blink=true,
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "investigate", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                { "scales" , 0.5f },
                                { "teeth" , 0.8f },
                                { "cloth" , 1 }
                            }
                        }},
                        { "ignore them", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "scales", new scenesParam {
                    onLoad = delegate {
                        // Read inside onLoad, so the loss tracks the stock at the moment the scene
                        // opens.
                        float woodTaken = GameManager.Instance.getStore("wood");
                        // A tenth of the stock, rounded down: 37 wood gives floor(3.7) = 3.
                        woodTaken=UnityEngine.Mathf.Floor(woodTaken*0.1f);
                        // Small stocks floor to 0 here; forcing 1 makes the visit always cost at
                        // least one wood.
                        if(woodTaken==0) { woodTaken=1; }
                        // One scale per five wood taken, rounded down: 3 taken gives floor(0.6) =
                        // 0, which the next line lifts.
                        float scalesGiven = UnityEngine.Mathf.Floor(woodTaken/5.0f);
                        // Sets a floor of one scale, so this outcome always pays something.
                        if(scalesGiven==0) { scalesGiven=1; }
                        // wood 250 gives woodTaken = 25 and scalesGiven = 5, so 25 wood is removed
                        // and 5 scales are added. wood 3 gives woodTaken = 0 and scalesGiven = 0,
                        // both forced to 1. With wood at 0, 1 wood is still subtracted and 1 scale
                        // added.
                        GameManager.Instance.addStoreM(new Dictionary<string, float>(){
                            {"wood", -woodTaken},
                            {"scales", scalesGiven}
                        });
                    },
                    text=new string[] {
                        "some wood is missing.",
                        "the ground is littered with small scales"
                    },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "leave", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "teeth", new scenesParam {
                    onLoad = delegate {
                        // Same formula as the scales scene, paying teeth instead of scales.
                        float woodTaken = GameManager.Instance.getStore("wood");
                        // 1000 wood gives floor(100) = 100 taken.
                        woodTaken=UnityEngine.Mathf.Floor(woodTaken*0.1f);
                        // Only a stock below 10 floors to 0 and reaches this minimum.
                        if(woodTaken==0) { woodTaken=1; }
                        // 100 taken gives floor(20) = 20 teeth.
                        float teethGiven = UnityEngine.Mathf.Floor(woodTaken/5.0f);
                        // Raises a zero payout to one tooth; this applies whenever fewer than 5
                        // wood were taken.
                        if(teethGiven==0) { teethGiven=1; }
                        // Both changes go through one addStoreM call, with wood passed as a
                        // negative amount so the same call both deducts and adds.
                        GameManager.Instance.addStoreM(new Dictionary<string, float>(){
                            {"wood", -woodTaken},
                            {"teeth", teethGiven}
                        });
                    },
                    text=new string[] {
                        "some wood is missing.",
                        "the ground is littered with small teeth"
                    },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "leave", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "cloth", new scenesParam {
                    onLoad = delegate {
                        // Third copy of the formula, here paying cloth. The three onLoad blocks
                        // repeat it independently, so editing one leaves the other two unchanged.
                        float woodTaken = GameManager.Instance.getStore("wood");
                        // 49 wood gives floor(4.9) = 4 taken.
                        woodTaken=UnityEngine.Mathf.Floor(woodTaken*0.1f);
                        // Only a stock below 10 reaches this minimum.
                        if(woodTaken==0) { woodTaken=1; }
                        // 4 taken gives floor(0.8) = 0 cloth, raised to 1 on the next line.
                        float clothGiven = UnityEngine.Mathf.Floor(woodTaken/5.0f);
                        if(clothGiven==0) { clothGiven=1; }
                        // The wood deduction and cloth gain go through one addStoreM call.
                        GameManager.Instance.addStoreM(new Dictionary<string, float>(){
                            {"wood", -woodTaken},
                            {"cloth", clothGiven}
                        });
                    },
                    text=new string[] {
                        "some wood is missing.",
                        "the ground is littered with scraps of cloth"
                    },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "leave", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }}
            }
        });

        // the beggar
        Room.Add(new EventParam {
            title="The Beggar",
            imagefile = "room4_the_beggar",
            isAvailable = delegate {
                // Tests only that a fur key exists, so a stored 0 still admits the beggar,
                // although both gifts cost 50 or 100 fur. Either gift leads to the same three
                // scenes with values 0.5, 0.8 and 1. Each of those scenes grants a flat 20 of its
                // resource through the reward field, so giving 100 pays the same as giving 50.
                return (GameManager.Instance.activeModule == ActiveModule.Room && GameManager.Instance.stores.ContainsKey("fur"));
            },
            scenes = new Dictionary<string, scenesParam>
            {
                { "start", new scenesParam {
                    text=new string[] {
                        "a beggar arrives.",
                        "asks for any spare furs to keep him warm at night."
                    },
                    notification="a beggar arrives",
                    blink=true,
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "give 50", new Buttons{
                            cost = new Dictionary<string, long>{
                                {"fur", 50}
                            },
                            nextScene = new Dictionary<string, float> {
                                { "scales" , 0.5f },
                                { "teeth" , 0.8f },
                                { "cloth" , 1 }
                            }
                        }},
                        { "give 100", new Buttons{
                            cost = new Dictionary<string, long>{
                                {"fur", 100}
                            },
                            nextScene = new Dictionary<string, float> {
                                { "scales" , 0.5f },
                                { "teeth" , 0.8f },
                                { "cloth" , 1 }
                            }
                        }},
                        { "turn him away", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "scales", new scenesParam {
                    reward = new Dictionary<string, float> {
                        {"scales", 20 }
                    },
                    text=new string[] {
                        "the beggar expresses his thanks.",
                        "leaves a pile of small scales behind."
                    },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "say goodbye", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "teeth", new scenesParam {
                    reward = new Dictionary<string, float> {
                        {"teeth", 20 }
                    },
                    text=new string[] {
                        "the beggar expresses his thanks.",
                        "leaves a pile of small teeth behind."
                    },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "say goodbye", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "cloth", new scenesParam {
                    reward = new Dictionary<string, float> {
                        {"cloth", 20 }
                    },
                    text=new string[] {
                        "the beggar expresses his thanks.",
                        "leaves some scraps of cloth behind."
                    },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "say goodbye", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }}
            }
        });

        // wood gambling
        Room.Add(new EventParam {
            title="The Mysterious Wanderer",
            imagefile = "room5_mysterious_wanderer_wood_gambling",
            isAvailable = delegate {
                // Tests only that a wood key exists. The wood is handed over through the button
                // cost, and whether any comes back is decided later in the chosen scene's onLoad.
                return (GameManager.Instance.activeModule == ActiveModule.Room && GameManager.Instance.stores.ContainsKey("wood"));
            },
            scenes = new Dictionary<string, scenesParam>
            {
                { "start", new scenesParam {
                    text=new string[] {
                        "a wanderer arrives with an empty cart. says if he leaves with wood, he'll be back with more.",
                        "builder's not sure he's to be trusted."
                    },
                    notification="a mysterious wanderer arrives",
                    blink=true,
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "give 100", new Buttons{
                            cost = new Dictionary<string, long>{
                                {"wood", 100}
                            },
                            nextScene = new Dictionary<string, float> {
                                { "100wood" , 1 }
                            }
                        }},
                        { "give 500", new Buttons{
                            cost = new Dictionary<string, long>{
                                {"wood", 500}
                            },
                            nextScene = new Dictionary<string, float> {
                                { "500wood" , 1 }
                            }
                        }},
                        { "turn him away", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "100wood", new scenesParam {
                    onLoad = delegate {
                        // UnityEngine.Random.value is uniform over 0 to 1, so this branch runs
                        // about half the time. The expected return on 100 wood given is 0.5 × 300
                        // = 150. If the roll fails the wood is simply gone, and the scene text is
                        // the same either way.
                        if(UnityEngine.Random.value<0.5f) {
                            // The payout is deferred: TimerStart receives 60 and a callback, and
                            // only that callback adds wood and sends the notice; this onLoad adds
                            // nothing itself.
                            GameManager.Instance.TimerStart(60, delegate {
                                // A flat 300, independent of the current stock.
                                GameManager.Instance.addStore("wood", 300);
                                // The message passes through getString before being broadcast as
                                // "notify"; the 500 branch uses the same text.
                                SpongeUtils.BroadcastAll("notify", GameManager.Instance.getString("the mysterious wanderer returns, cart piled high with wood."));
                            });
                        }
                    },
                    text=new string[] {
                        "the wanderer leaves, cart loaded with wood"
                    },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "say goodbye", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "500wood", new scenesParam {
                    onLoad = delegate {
                        // Lower odds for the larger gift: about 30% to get 1500 back. That is an
                        // expected 0.3 × 1500 = 450 for 500 given, against 150 for 100 given.
                        if(UnityEngine.Random.value<0.3f) {
                            // Same deferred pattern as the 100 branch; nothing is added until the
                            // callback runs.
                            GameManager.Instance.TimerStart(60, delegate {
                                // A flat 1500, three times the amount given, as in the smaller
                                // branch.
                                GameManager.Instance.addStore("wood", 1500);
                                // Same message as the 100 branch, passed through getString and
                                // broadcast as "notify".
                                SpongeUtils.BroadcastAll("notify", GameManager.Instance.getString("the mysterious wanderer returns, cart piled high with wood."));
                            });
                        }
                    },
                    text=new string[] {
                        "the wanderer leaves, cart loaded with wood"
                    },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "say goodbye", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }}
            }
        });

        // fur gambling
        Room.Add(new EventParam {
            title="The Mysterious Wanderer",
            imagefile = "room6_mysterious_wanderer_fur_gambling",
            isAvailable = delegate {
                // The fur counterpart of the wood wanderer, with the same gifts, odds and returns.
                // Like the beggar, it tests only that a fur key exists, not a positive count.
                return (GameManager.Instance.activeModule == ActiveModule.Room && GameManager.Instance.stores.ContainsKey("fur"));
            },
            scenes = new Dictionary<string, scenesParam>
            {
                { "start", new scenesParam {
                    text=new string[] {
                        "a wanderer arrives with an empty cart. says if she leaves with furs, she'll be back with more.",
                        "builder's not sure she's to be trusted."
                    },
                    notification="a mysterious wanderer arrives",
                    blink=true,
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "give 100", new Buttons{
                            cost = new Dictionary<string, long>{
                                {"fur", 100}
                            },
                            nextScene = new Dictionary<string, float> {
                                { "100fur" , 1 }
                            }
                        }},
                        { "give 500", new Buttons{
                            cost = new Dictionary<string, long>{
                                {"fur", 500}
                            },
                            nextScene = new Dictionary<string, float> {
                                { "500fur" , 1 }
                            }
                        }},
                        { "turn her away", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "100fur", new scenesParam {
                    onLoad = delegate {
                        // About a 50% chance; the 100 fur was already paid through the button
                        // cost.
                        if(UnityEngine.Random.value<0.5f) {
                            // Deferred like the wood version, with the same TimerStart argument of
                            // 60.
                            GameManager.Instance.TimerStart(60, delegate {
                                // A flat 300 fur returned on success.
                                GameManager.Instance.addStore("fur", 300);
                                // The fur message is passed through getString and broadcast as
                                // "notify".
                                SpongeUtils.BroadcastAll("notify", GameManager.Instance.getString("the mysterious wanderer returns, cart piled high with furs."));
                            });
                        }
                    },
                    text=new string[] {
                        "the wanderer leaves, cart loaded with furs"
                    },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "say goodbye", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "500fur", new scenesParam {
                    onLoad = delegate {
                        // About a 30% chance of 1500 fur back for 500 given. The two wanderer
                        // events mirror each other and differ only in resource key, wording and
                        // image.
                        if(UnityEngine.Random.value<0.3f) {
                            // Nothing is credited until this callback runs.
                            GameManager.Instance.TimerStart(60, delegate {
                                // A flat 1500 fur, independent of stock.
                                GameManager.Instance.addStore("fur", 1500);
                                // Same message as the 100 fur branch.
                                SpongeUtils.BroadcastAll("notify", GameManager.Instance.getString("the mysterious wanderer returns, cart piled high with furs."));
                            });
                        }
                    },
                    text=new string[] {
                        "the wanderer leaves, cart loaded with furs"
                    },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "say goodbye", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }}
            }
        });

        // The scout sells two things. "buy map" costs 200 fur and 10 scales and calls
        // addGame("uncovermap", 1). "learn scouting" costs 100 fur, 50 scales and 20 teeth and
        // calls addPerk("scout"). Neither purchase names a nextScene; only "say goodbye" does. The
        // scouting button's available delegate returns true unconditionally, and nothing here
        // checks whether the scout perk is already held, unlike the mind-reading perk further
        // down.
        Room.Add(new EventParam {
            title="The Scout",
            imagefile = "room7_the_scout",
            isAvailable = delegate {
                // Depends on a "world" entry in the game dictionary rather than on any resource,
                // the same condition the master uses.
                return (GameManager.Instance.activeModule == ActiveModule.Room && GameManager.Instance.game.ContainsKey("world"));
            },
            scenes = new Dictionary<string, scenesParam>
            {
                { "start", new scenesParam {
                    text=new string[] {
                        "the scout says she's been all over the place.",
                        "willing to talk about it, for a price."
                    },
                    notification="a scout stops for the night",
                    blink=true,
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "buy map", new Buttons{
                            cost = new Dictionary<string, long>{
                                {"fur", 200}, {"scales", 10}
                            },
                            notification = "the map uncovers a bit of the world",
                            onChoose = delegate {GameManager.Instance.addGame("uncovermap", 1);}
                        }},
                        { "learn scouting", new Buttons{
                            cost = new Dictionary<string, long>{
                                {"fur", 100}, {"scales", 50}, {"teeth", 20}
                            },
                            available = delegate {return true;},
                            onChoose = delegate {GameManager.Instance.addPerk("scout");}
                        }},
                        { "say goodbye", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }}
            }
        });

        // Accepting the master costs 100 cured meat, 100 fur and 1 torch up front. The "agree"
        // scene then offers one of four perks or nothing, and every choice leads to "end".
        // Evasion, precision and force add no cost, while insight costs a further 200 fur, 100
        // scales and 60 teeth. The button labels differ from the perk keys passed to addPerk; for
        // example "force" grants "barbarian" and "evasion" grants "evasive".
        Room.Add(new EventParam {
            title="The Master",
            imagefile = "room8_the_wandering_master",
            isAvailable = delegate {
                // Same world-key condition as the scout, so both become possible at the same point
                // in the game.
                return (GameManager.Instance.activeModule == ActiveModule.Room && GameManager.Instance.game.ContainsKey("world"));
            },
            scenes = new Dictionary<string, scenesParam>
            {
                { "start", new scenesParam {
                    text=new string[] {
                        "an old wanderer arrives.",
                        "he smiles warmly and asks for lodgings for the night."
                    },
                    notification="an old wanderer arrives",
                    blink=true,
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "agree", new Buttons{
                            cost = new Dictionary<string, long>{
                                {"cured meat", 100}, {"fur", 100}, {"torch", 1}
                            },
                            nextScene = new Dictionary<string, float> {
                                {"agree", 1}
                            }
                        }},
                        { "turn him away", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "agree", new scenesParam {
                    text=new string[] {
                        "in exchange, the wanderer offers his wisdom."
                    },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "evasion", new Buttons{
                            available = delegate {return true;},
                            onChoose = delegate {GameManager.Instance.addPerk("evasive");},
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }},
                        { "precision", new Buttons{
                            available = delegate {return true;},
                            onChoose = delegate {GameManager.Instance.addPerk("precise");},
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }},
                        { "force", new Buttons{
                            available = delegate {return true;},
                            onChoose = delegate {GameManager.Instance.addPerk("barbarian");},
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }},
                        { "insight", new Buttons{
                            available = delegate {return true;},
                            onChoose = delegate {GameManager.Instance.addPerk("insight");},
                            cost = new Dictionary<string, long>{
                                {"fur", 200}, {"scales", 100}, {"teeth", 60}
                            },
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }},
                        { "nothing", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }}
            }
        });

        // Giving one medicine leads to one of four scenes with values 0.1, 0.3, 0.5 and 1. These
        // rewards come from onLoad calls to addStore rather than from a reward field. The "alloy"
        // scene adds one "dragon herb", "cells" adds three "energy cell", "scales" adds five
        // scales, and "nothing" adds nothing.
        Room.Add(new EventParam {
            title="The Sick Man",
            imagefile = "room9_the_sick_man",
            isAvailable = delegate {
                // Requires getStore("medicine") above 0, the same strict test the nomad applies to
                // fur.
                return (GameManager.Instance.activeModule == ActiveModule.Room && GameManager.Instance.getStore("medicine")>0);
            },
            scenes = new Dictionary<string, scenesParam>
            {
                { "start", new scenesParam {
                    text=new string[] {
                        "a man hobbles up, coughing.",
                        "he begs for medicine."
                    },
                    notification="a sick man hobbles up",
                    blink=true,
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "give 1 medicine", new Buttons{
                            cost = new Dictionary<string, long>{
                                {"medicine", 1}
                            },
                            notification = "the man swallows the medicine eagerly",
                            nextScene = new Dictionary<string, float> {
                                {"alloy", 0.1f},
                                {"cells", 0.3f},
                                {"scales", 0.5f},
                                {"nothing", 1}
                            }
                        }},
                        { "tell him to leave", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "alloy", new scenesParam {
                    text=new string[] {
                        "the man is thankful.",
                        "he leaves a reward.",
                        "some weird metal he picked up on his travels."
                    },
                    onLoad = delegate { GameManager.Instance.addStore("dragon herb", 1); },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "say goodbye", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "cells", new scenesParam {
                    text=new string[] {
                        "the man is thankful.",
                        "he leaves a reward.",
                        "some weird glowing boxes he picked up on his travels."
                    },
                    onLoad = delegate {GameManager.Instance.addStore("energy cell", 3); },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "say goodbye", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "scales", new scenesParam {
                    text=new string[] {
                        "the man is thankful.",
                        "he leaves a reward.",
                        "all he has are some scales."
                    },
                    onLoad = delegate {GameManager.Instance.addStore("scales", 5); },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "say goodbye", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "nothing", new scenesParam {
                    text=new string[] {
                        "the man expresses his thanks and hobbles off."
                    },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "say goodbye", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }}
            }
        });

        // The mind reader's availability is tiered on highstage and allows one more reading per
        // tier. Its "start" scene has no notification or blink flag, unlike the other events, and
        // its "accept" scene has no text, only a goodbye button.
        Room.Add(new EventParam
        {
            title = "visit of the mind reader",
            imagefile = "evt_mindreader",
            isAvailable = delegate
            {
                // All four tiers sit inside this check, so outside the room module the event is
                // never available.
                if (GameManager.Instance.activeModule == ActiveModule.Room)
                {
                    // Each tier pairs a highstage range with a cap on readings so far. Below 2,
                    // the count must be 0; from 2 to 7, under 1; from 8 to 14, under 2; from 15 to
                    // 20, under 3. With highstage 5 and readmindnum 0 the next tier returns true.
                    // After one reading no tier matches until highstage reaches 8.
                    if (GameManager.Instance.getGame("highstage") < 2 && GameManager.Instance.getGame("readmindnum") == 0)
                    {
                        return true;
                    }
                    // This tier and the one above both accept only a count of 0, so stages 0 to 7
                    // together allow a single reading.
                    if (GameManager.Instance.getGame("highstage") >= 2 && GameManager.Instance.getGame("highstage") < 8 && GameManager.Instance.getGame("readmindnum") < 1)
                    {
                        return true;
                    }
                    // At highstage 10 a count of 1 passes and a count of 2 does not.
                    if (GameManager.Instance.getGame("highstage") >= 8 && GameManager.Instance.getGame("highstage") < 15 && GameManager.Instance.getGame("readmindnum") < 2)
                    {
                        return true;
                    }
                    // Top tier; from highstage 21 upward no condition holds, so the event stops
                    // appearing whatever the count.
                    if (GameManager.Instance.getGame("highstage") >= 15 && GameManager.Instance.getGame("highstage") < 21 && GameManager.Instance.getGame("readmindnum") < 3)
                    {
                        return true;
                    }
                }
                // Reached outside the room module, or when the count has already reached the cap
                // of the current tier.
                return false;
            },
            scenes = new Dictionary<string, scenesParam>
            {
                { "start", new scenesParam {
                    text=new string[] {
                        "I can read the mind of a person. Do you want to know what's on Architectural girl's mind?"
                    },
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "yes", new Buttons{
                            onChoose = delegate {
                            // The count rises only on "yes". Saying goodbye leaves it unchanged,
                            // so the availability check still passes after a declined visit.
                            GameManager.Instance.addGame("readmindnum", 1);
                            // The perk is granted once the count exceeds 2, which is the third
                            // reading. Under the tiers above, that needs a count of 2 before the
                            // visit and a highstage from 15 to 20. The ContainsKey test stops
                            // addPerk from being called again for a perk already held.
                            if(GameManager.Instance.getGame("readmindnum")>2 && !GameManager.Instance.perks.ContainsKey("mind reading")) {GameManager.Instance.addPerk("mind reading");}
                            },
                            nextScene = new Dictionary<string, float> {
                                {"accept", 1}
                            }
                        }},
                        { "say goodbye", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }},
                { "accept", new scenesParam {
                    buttons = new Dictionary<string, Buttons>
                    {
                        { "say goodbye", new Buttons{
                            nextScene = new Dictionary<string, float> {
                                {"end", 1}
                            }
                        }}
                    }
                }}
            }
        });


    }
}
