// The host's part, as the engine would play it: builds each screen in code, wires its fields, runs the
// engine loop, fires what a player clicks or types, and prints the log and what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

GameServer server = null;
// The first argument picks what to play, and each mode reads the rest by position. With no
// arguments FirstOrDefault gives null, which falls to the usage line and exit code 1.
switch (args.FirstOrDefault())
{
    case "shop": Shop(); break;
    case "tomp": new GameObject("PlayButton").AddComponent<StartMPScene>().LoadNextScene(); break;
    case "profile": Profile(); break;
    case "garage": Garage(); break;
    case "startmp": StartMp(); break;
    case "camera": PlayerCamera(); break;
    case "lobby": Lobby(); break;
    case "join": Join("PlayerNetworkManager"); break;
    default: Console.WriteLine("usage: see README.md"); return 1;
}
Console.WriteLine("Scene: " + SceneManager.LoadedScene);
return 0;

// Made inactive, so that Awake waits until the serialized fields are wired, as in a loaded scene.
GameObject Screen(string name, GameObject parent = null)
{
    var go = new GameObject(name);
    go.SetActive(false);
    // With a null parent the object stays at the root, since SetParent(null) only drops it from a
    // former parent.
    go.transform.SetParent(parent?.transform);
    return go;
}

// Adds T while the object is still inactive, then sets each named field by reflection, private
// ones included. A name that T does not declare makes GetField return null, so SetValue throws
// NullReferenceException.
T Wire<T>(GameObject go, params (string field, object value)[] fields) where T : Component, new()
{
    var component = go.AddComponent<T>();
    foreach (var (field, value) in fields)
        typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
    // Activating now gives Awake and then OnEnable to every behaviour here that is still waiting,
    // with the fields already in place. On an object that is already active, AddComponent would
    // have run them before the fields were set.
    go.SetActive(true);
    return component;
}

T UI<T>(GameObject parent, string name) where T : Component, new() => Wire<T>(Screen(name, parent));

void Show(GameObject go, string indent = "")
{
    // Each component gives a short text or null. The arms are tried in order, so only the first
    // match counts, and a Transform at the origin or any other type shows nothing.
    var shown = go.GetComponents<Component>().Select(c => c switch
    {
        TMP_InputField f => $"input \"{f.text}\"",
        TMP_Text t => $"\"{t.text}\"",
        Image i => $"fill {i.fillAmount:0.###}, {i.color}, sprite {i.sprite?.name}",
        RawImage r => $"picture {r.texture?.width}x{r.texture?.height}",
        Button b => b.interactable ? "enabled" : "disabled",
        Behaviour b when b is Camera || b is AudioListener => $"{b.GetType().Name} {(b.enabled ? "on" : "off")}",
        Transform t when t.localPosition != default => $"at {t.localPosition}",
        _ => null
    }).Where(s => s != null);
    // The hidden mark reflects only the object's own flag, so children of a hidden object print
    // without it.
    Console.WriteLine($"{indent}{go.name}{(go.activeSelf ? "" : " (hidden)")}: {string.Join(", ", shown)}");
    foreach (Transform child in go.transform) Show(child.gameObject, indent + "  ");
}

// Fires each action of the input in turn (NAME:TEXT hands TEXT on) and shows the screens after it.
void Play(int first, Dictionary<string, Action<string>> actions, params GameObject[] screens)
{
    // Actions start after the mode's own arguments: for "shop coin gem", first is 1, so coin and
    // then gem are fired.
    foreach (var action in args.Skip(first))
    {
        Console.WriteLine("> " + action);
        // The part before the first colon picks the action, and the part after the last colon is
        // its text. "rename:Ann" gives rename with Ann, while "coin" hands coin itself on. A name
        // not in the table throws KeyNotFoundException.
        actions[action.Split(':')[0]](action.Split(':').Last());
        foreach (var screen in screens) Show(screen);
    }
}

void Shop()
{
    var root = Screen("Shop");
    // The three canvases come from Screen and are never activated here, so each starts hidden. The
    // button is wired, so it is a live child.
    var shop = Wire<ShopManager>(root, ("coinShopCanvas", Screen("coinShopCanvas", root)), ("gemShopCanvas", Screen("gemShopCanvas", root)),
        ("fuelShopCanvas", Screen("fuelShopCanvas", root)), ("coinButton", UI<Button>(root, "coinButton")));
    Play(1, new() { ["coin"] = _ => shop.OnCoinButtonClicked(), ["gem"] = _ => shop.OnGemButtonClicked(), ["fuel"] = _ => shop.OnFuelButtonClicked() }, root);
}

// The login scene's part: the token stored, and the player's record loaded from the server.
GameDataManager GameData()
{
    // The players file comes from the second argument and the token from the third, which is why
    // Profile's actions start at index 3.
    server = new GameServer(args[1]);
    // The token is stored before the manager is wired, because the manager's Start copies it from
    // PlayerPrefs before the first request.
    PlayerPrefs.SetString("Token", args[2]);
    var gameData = Wire<GameDataManager>(Screen("GameDataManager"), ("Link", new ServerLinks { baseUrl = server.BaseUrl }));
    // Runs frames for at most 5 s. If the server refuses the token or cannot be reached, data
    // stays null and the method returns anyway.
    Engine.RunUntil(() => gameData.DataHolder.data != null, 5);
    return gameData;
}

void Profile()
{
    if (GameData().DataHolder.data == null) return;
    var loading = Screen("LoadingCanvas");
    Wire<LoadingCanvas>(loading, ("gearLoadingScreen", Screen("GearLoadingScreen", loading)));
    var root = Screen("PlayerProfile");
    GameObject tab = Screen("ProfileTab", root), inbox = Screen("InboxTab", root);
    var username = UI<TextMeshProUGUI>(tab, "Username");
    var picture = UI<RawImage>(tab, "Picture");
    Button save = UI<Button>(root, "SaveButton"), exit = UI<Button>(root, "ExitButton"), edit = UI<Button>(tab, "EditButton");
    var profile = Wire<PlayerProfile>(root, ("Profile", tab), ("Inbox", inbox), ("SaveButton", save), ("ExitButton", exit),
        ("usernameText", username), ("userIDText", UI<TMP_Text>(tab, "UserId")), ("lowerXPText", UI<TMP_Text>(tab, "LowerXP")),
        ("upperXPText", UI<TMP_Text>(tab, "UpperXP")), ("XPBar", UI<Image>(tab, "XPBar")), ("ProfileImage", picture));
    var input = UI<TMP_InputField>(tab, "UsernameInput");
    Wire<UsernameEdit>(Screen("UsernameEdit", tab), ("usernameText", username), ("usernameInput", input), ("editButton", edit), ("playerProfile", profile));
    // Exit only hides the root. Reopen shows it again, which calls OnEnable on its behaviours but
    // not Awake, since they have already woken.
    exit.onClick.AddListener(() => root.SetActive(false));
    void Prefs() => Console.WriteLine("PlayerPrefs: " + string.Join(", ", new[] { "Token", "UserName" }.Where(PlayerPrefs.HasKey).Select(k => k + "=" + PlayerPrefs.GetString(k))));

    Engine.RunUntil(() => picture.texture != null, 5);
    Show(root);
    // Actions start at 3, past the mode, the players file and the token. After each action, both
    // the profile and the loading canvas are shown.
    Play(3, new()
    {
        ["inbox"] = _ => profile.Clicked_Inbox(),
        ["profile"] = _ => profile.Clicked_Profile(),
        ["exit"] = _ => exit.onClick.Invoke(),
        ["reopen"] = _ => root.SetActive(true),
        ["offline"] = _ => server.Stop(),
        // The loaded scene's profile screen starts, as a copy of this one.
        ["logout"] = _ => { profile.Logout(); Prefs(); UnityEngine.Object.Instantiate(root).SetActive(true); Console.WriteLine("Profile: " + PlayerProfile.instance.gameObject.name); },
        ["rename"] = name =>
        {
            edit.onClick.Invoke();
            Show(input.gameObject);
            // The assignment yields the name, so the text is set and the same string is submitted
            // in one step, as typing and pressing Enter would do.
            input.onSubmit.Invoke(input.text = name);
            // Waits for the save button to become interactable again, for at most 0.5 s with an
            // empty name and 5 s otherwise, then prints the prefs either way.
            Engine.RunUntil(() => save.interactable, name == "" ? 0.5f : 5f);
            Prefs();
        }
    }, root, loading);
}

void Garage()
{
    var gameData = GameData();
    // Stats come in groups of four per level: topSpeed, accleration, handling, maxHealth. Car 2's
    // eight numbers give two levels, (20, 3, 30, 60) and (25, 4, 35, 70). A count that is not a
    // multiple of four leaves a short last group, and s[3] then throws.
    Car MakeCar(int id, int level, params float[] stats)
    {
        var car = ScriptableObject.CreateInstance<Car>();
        car.carId = id;
        car.CarLevel = level;
        car.carIcon = new Sprite { name = "Car" + id + "Icon" };
        car.carstatsHolder = ScriptableObject.CreateInstance<CarStats>();
        car.carstatsHolder.level = stats.Chunk(4).Select(s => new Carstat { topSpeed = s[0], accleration = s[1], handling = s[2], maxHealth = s[3] }).ToArray();
        return car;
    }
    // This must be wired before the owned cars arrive, since SetOwnedCars reads
    // SpawnManager.Instance and marks every car it holds.
    Wire<SpawnManager>(Screen("SpawnManager"), ("cars", new[] { MakeCar(1, 0, 20, 3, 30, 60), MakeCar(2, 1, 20, 3, 30, 60, 25, 4, 35, 70), MakeCar(3, 0, 28.13f, 5, 50, 90) }));
    var root = Screen("Garage");
    var fields = new[] { "G_CarImage", "G_topSpeed", "G_acceleration", "G_handeling", "G_durability", "t_Speed", "t_Acceleration", "t_Durability", "t_Handeling" };
    // Names starting with G_ get an Image and the rest a TextMeshProUGUI. The cast to object lets
    // both arms share one tuple type.
    Wire<MultiplayerGarage>(root, fields.Select(f => (f, f.StartsWith("G_") ? (object)UI<Image>(root, f) : UI<TextMeshProUGUI>(root, f))).ToArray());
    Engine.RunUntil(() => gameData.CarDataLoaded, 5);
    // A condition that never holds just runs frames for the time given. Here that is 0.1 s more
    // after CarDataLoaded, so later frames can react to the car data before Show.
    Engine.RunUntil(() => false, 0.1f);
    Show(root);
}

// One player's machine, which the host's part now plays.
NetworkManager Machine(string name) => NetworkManager.Singleton = UI<UnityTransport>(null, name).gameObject.AddComponent<NetworkManager>();

void StartMp()
{
    var machine = Machine("NetworkManager");
    // With "running" the host starts before StartMultiplayer wakes; otherwise nothing starts the
    // network here.
    if (args.Contains("running")) machine.StartHost();
    var level = new GameObject("MultiplayerLevel");
    level.AddComponent<NetworkObject>();
    // "none" as the second argument gives a reference to nothing. The Addressables stub completes
    // the load of such a reference with a null result and Failed status.
    Wire<StartMultiplayer>(Screen("StartMultiplayer"), ("multiplayerLevelPrefab", new AssetReference(args[1] == "none" ? null : level)));
    // Runs frames for 0.3 s, so that a load completing on a later frame, and whatever reacts to
    // it, can happen.
    Engine.RunUntil(() => false, 0.3f);
}

void PlayerCamera()
{
    PlayerPrefs.SetString("SelectedMap", args[1]);
    AssetReferenceGameObject CameraPrefab(string name)
    {
        var go = new GameObject(name);
        // The chained assignment disables the AudioListener and then the Camera, so both prefab
        // components start off.
        go.AddComponent<Camera>().enabled = go.AddComponent<AudioListener>().enabled = false;
        return new AssetReferenceGameObject(go);
    }
    var playerPrefab = new GameObject("Player");
    playerPrefab.AddComponent<NetworkObject>();
    var setup = playerPrefab.AddComponent<PlayerCameraSetup>();
    setup.cityCameraPrefab = CameraPrefab("CityCamera");
    setup.desertCameraPrefab = CameraPrefab("DesertCamera");
    Machine("NetworkManager").StartHost();
    // Netcode spawns the host's player object from the player prefab.
    var player = UnityEngine.Object.Instantiate(playerPrefab);
    player.GetComponent<NetworkObject>().Spawn();
    Engine.RunUntil(() => player.transform.Cast<Transform>().Any(), 1);
    Show(player);
}

// A player's own machine, joining through matchmaking.
NetworkManager Join(string name)
{
    var machine = Machine(name);
    var matchmaking = Wire<ClientMatchmaking>(Screen("ClientMatchmaking"));
    // Waits up to 1 s for sign-in, then starts matchmaking whether or not sign-in succeeded.
    Engine.RunUntil(() => AuthenticationService.Instance.IsSignedIn, 1);
    var ticket = matchmaking.StartMatchmakingAsync();
    Engine.RunUntil(() => ticket.IsCompleted, 10);
    Console.WriteLine($"{name}: client {machine.IsClient}, id {machine.LocalClientId}");
    return machine;
}

void Lobby()
{
    var host = Machine("HostNetworkManager");
    Wire<RelayConnectorModern>(Screen("RelayConnector"));
    var root = Screen("Lobby");
    var panel = Screen("LobbyPanel", root);
    var lobby = Wire<LobbyManager>(root, ("maxPlayers", int.Parse(args[1])), ("countdownTime", 3f), ("playersReadyText", UI<TMP_Text>(panel, "PlayersReadyText")), ("lobbyPanel", panel));
    lobby.JoinOrCreateLobby();
    Show(root);
    // The third argument counts the joining players, named from 2 up: "lobby 3 2" makes Player2
    // and Player3.
    var machines = Enumerable.Range(2, int.Parse(args[2])).Select(i =>
    {
        var machine = Join($"Player{i}NetworkManager");
        NetworkManager.Singleton = host; // the host's part plays the host's machine again
        Show(root);
        return machine;
    }).Prepend(host).ToList();
    Engine.RunUntil(() => host.SceneManager.LoadedScene != null, 5);
    Show(root);
    machines.ForEach(m => Console.WriteLine($"{m.gameObject.name} scene: {m.SceneManager.LoadedScene}"));
}
