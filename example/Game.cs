// Stands in for the player's screen and fingers: taps buttons, drags the stick, tilts the phone, presses keys, and tells what the screen shows.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class Game
{
    // Runs one command line and returns what it printed
    public static string Execute(string Line)
    {
        // Console output is redirected into a StringWriter for one command, so whatever Run and
        // the game code print is captured and returned. The finally block puts the old writer back
        // even when the command throws; without it, later output, including Program's echo of the
        // next line, would go into a discarded buffer.
        TextWriter Old = Console.Out;
        StringWriter Out = new StringWriter();
        Console.SetOut(Out);
        try
        {
            // The line is split on spaces and tabs with empty entries dropped, so "tap   Foo"
            // gives two parts. The trimmed full line is passed along only for the bad command
            // message.
            Run(Line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries), Line.Trim());
        }
        catch (Exception E)
        {
            // An exception thrown by a command becomes one printed "error: Type: message" line
            // instead of ending Program's read loop.
            Console.WriteLine("error: " + E.GetType().Name + ": " + E.Message);
        }
        finally
        {
            Console.SetOut(Old);
        }
        // Trailing whitespace is cut, so a command that printed nothing returns the empty string,
        // which Program does not print.
        return Out.ToString().TrimEnd();
    }

    static void Run(string[] P, string Line)
    {
        // Blank lines and lines whose first word starts with '#' do nothing.
        if (P.Length == 0 || P[0].StartsWith("#"))
        {
            return;
        }
        // F[i - 1] holds the number in P[i]. The array is sized for every argument but filled only
        // for wait, stick and tilt.
        float[] F = new float[P.Length - 1];
        // The command is tested on each pass, so for other commands the loop never runs. Parsing
        // uses the invariant culture, so "0.5" reads the same on every machine. A word that fails
        // to parse empties P, which ends the loop and leaves Cmd empty, so "stick 0.5 x" reaches
        // the bad command message.
        for (int i = 1; i < P.Length && (P[0] == "wait" || P[0] == "stick" || P[0] == "tilt"); i++)
        {
            if (!float.TryParse(P[i], NumberStyles.Float, CultureInfo.InvariantCulture, out F[i - 1]))
            {
                P = new string[0];
            }
        }
        ButtonHandler.ButtonType Type;
        KeyCode Key;
        int Level;
        string Cmd = P.Length > 0 ? P[0] : "";
        // Each branch also checks the argument count, so "show extra" or a bare "wait" fall
        // through to the bad command message.
        if (Cmd == "show" && P.Length == 1)
        {
            Console.WriteLine(Show());
        }
        else if (Cmd == "wait" && P.Length == 2)
        {
            Engine.RunSeconds(F[0]);
        }
        else if (Cmd == "tap" && P.Length == 2 && Enum.TryParse(P[1], true, out Type) && Enum.IsDefined(typeof(ButtonHandler.ButtonType), Type))
        {
            // The branch condition matches the type name ignoring case, and IsDefined rejects
            // numeric text that parses but names no member. Only buttons active in the hierarchy
            // count; if several visible buttons share a type, the first one FindObjectsOfType
            // returns is tapped.
            ButtonHandler B = Array.Find(UnityEngine.Object.FindObjectsOfType<ButtonHandler>(), b => b.ButtonActionType == Type && b.gameObject.activeInHierarchy);
            if (B == null)
            {
                Console.WriteLine("no visible " + Type + " button");
                return;
            }
            Tap(B.gameObject);
        }
        else if (Cmd == "level" && P.Length == 2 && int.TryParse(P[1], out Level))
        {
            // Scene numbers level buttons from 0, so "level 0" taps the first mission's button.
            LevelButtonData B = Array.Find(UnityEngine.Object.FindObjectsOfType<LevelButtonData>(), b => b.LevelID == Level && b.gameObject.activeInHierarchy);
            if (B == null)
            {
                Console.WriteLine("no visible level " + Level + " button");
                return;
            }
            Tap(B.gameObject);
        }
        else if (Cmd == "key" && P.Length == 2 && Enum.TryParse(P[1], true, out Key) && Enum.IsDefined(typeof(KeyCode), Key))
        {
            Input.PressKey(Key);
            Engine.RunFrame();
        }
        else if (Cmd == "stick" && P.Length == 3)
        {
            GameObject Stick = GameManager.Instance.JoystickObj;
            if (!Stick.activeInHierarchy)
            {
                Console.WriteLine("no visible joystick");
                return;
            }
            // "stick 0 0" sends only a release, which recentres the thumb and sets both axes to
            // zero.
            if (F[0] == 0 && F[1] == 0)
            {
                Stick.SendMessage("OnPress", false);
            }
            else
            {
                Joystick_NGUI J = Stick.GetComponent<Joystick_NGUI>();
                // The press recentres the thumb before Thumb is read. The drag then aims the thumb
                // at (x, y) times Radius. With Radius 100, "stick 0.5 -1" sends (50, -100), which
                // is about 111.8 from the centre, so OnDrag clamps it to about (44.7, -89.4).
                Stick.SendMessage("OnPress", true);
                Vector3 Thumb = J.Thumb.localPosition;
                Stick.SendMessage("OnDrag", new Vector2(F[0] * J.Radius - Thumb.x, F[1] * J.Radius - Thumb.y));
            }
            Engine.RunFrame();
        }
        else if (Cmd == "tilt" && P.Length == 4)
        {
            // AccelerometerManager reads this value on its next Update, but only while tilt
            // controls are selected.
            Input.acceleration = new Vector3(F[0], F[1], F[2]);
            Engine.RunFrame();
        }
        else
        {
            Console.WriteLine("bad command: " + Line + " (commands: tap <ButtonType>, level <n>, wait <s>, key <KeyCode>, stick <x> <y>, tilt <x> <y> <z>, show)");
        }
    }

    // As NGUI does for a touch on a button: press, release, click; then a frame
    static void Tap(GameObject Button)
    {
        // Press, release and click are sent in that order, then one frame is run so components
        // react before the next command.
        Button.SendMessage("OnPress", true);
        Button.SendMessage("OnPress", false);
        Button.SendMessage("OnClick");
        Engine.RunFrame();
    }

    public static string Show()
    {
        StringBuilder S = new StringBuilder();
        string Shown = "";
        // Names of active screens are joined with commas in the ScreenManager list order.
        foreach (GameObject Screen in ScreenManager.Instance.Screens)
        {
            Shown += Screen.activeInHierarchy ? (Shown.Length > 0 ? ", " : "") + Screen.name : "";
        }
        S.AppendLine("screens: " + Shown);
        // Every screen is passed in, because Walk itself skips inactive ones.
        foreach (GameObject Screen in ScreenManager.Instance.Screens)
        {
            Walk(Screen.transform, S);
        }
        if (MessagePopupManager.Instance.Container.activeInHierarchy)
        {
            S.AppendLine("popup:");
            Walk(MessagePopupManager.Instance.Container.transform, S);
        }

        CameraManager CM = CameraManager.Instance;
        // "cctv" is appended while the grayscale effect is enabled, and "underwater" while the
        // overlay is active.
        S.AppendLine("camera " + CM.CurrentCameraMode + " angle " + CM.CameraAngle + " at " + V(CM.MainCamera.transform.position) + " fov " + N(CM.MainCamera.fieldOfView)
            + (CM.CameraGrayscaleEffect.enabled ? " cctv" : "") + (CM.UnderwaterUIOverlay.activeInHierarchy ? " underwater" : ""));

        LevelManager LM = LevelManager.Instance;
        if (LM.PlayerFlightHandler.gameObject.activeInHierarchy)
        {
            S.AppendLine("car " + Car(LM.PlayerFlightHandler) + " siren " + LM.SirenActiveType);
        }
        // Because the loop condition checks that CurrentLevel indexes LevelData, no suspects are
        // listed outside a valid level. Suspects are numbered from 1, and health is shown only
        // when SuspectBarManager has an entry at the same index.
        for (int i = 0; LM.CurrentLevel >= 0 && LM.CurrentLevel < LM.LevelData.Count && i < LM.LevelData[LM.CurrentLevel].SuspectVehicles.Count; i++)
        {
            SuspectDataStorage Sus = LM.LevelData[LM.CurrentLevel].SuspectVehicles[i];
            if (Sus.SelfGameObject != null && Sus.SelfGameObject.activeInHierarchy)
            {
                AIController AI = Sus.SelfAIController;
                S.AppendLine("suspect " + (i + 1) + " " + Car(Sus.SelfFlightHandler)
                    + (i < SuspectBarManager.Instance.ActiveVehicles.Count ? " health " + N(SuspectBarManager.Instance.ActiveVehicles[i].CachedHealth) : "")
                    + (AI.SmokeActive ? " smoke" : "") + (AI.FireActive ? " fire" : "") + (AI.IsDestroyed ? " wrecked" : ""));
            }
        }

        string Sounds = "";
        foreach (AudioSource A in UnityEngine.Object.FindObjectsOfType<AudioSource>())
        {
            if (A.isPlaying)
            {
                // A source directly under SoundManager is shown by its own name, and any other as
                // parent/name, for example "PlayerCar/NitroLoop". Volume appears only when it is
                // below 1.
                Sounds += (Sounds.Length > 0 ? ", " : "") + (A.transform.parent == SoundManager.Instance.transform ? "" : A.transform.parent.name + "/") + A.name
                    + (A.volume < 1 ? " (" + N(A.volume) + ")" : "");
            }
        }
        S.AppendLine("sounds: " + Sounds);

        GameManager GM = GameManager.Instance;
        // The last line uses Append rather than AppendLine, so the text has no trailing newline.
        S.Append("controls " + GM.SelectedControlMethod + ", paused " + YN(GM.IsPaused) + ", muted " + YN(GM.IsMuted) + ", timescale " + N(Time.timeScale));
        return S.ToString();
    }

    // The visible labels, buttons, stick and minimap markers under T, in their order on screen
    static void Walk(Transform T, StringBuilder S)
    {
        // An inactive object hides its whole subtree.
        if (!T.gameObject.activeInHierarchy)
        {
            return;
        }
        // For the minimap, markers are listed in place of its children. The index into Markers is
        // printed as a MarkerType, and only markers with an active object are shown.
        if (T == MinimapManager.Instance.MarkerContainer)
        {
            for (int i = 0; i < MinimapManager.Instance.Markers.Count; i++)
            {
                foreach (MarkerData M in MinimapManager.Instance.Markers[i].Data)
                {
                    if (M.Obj != null && M.Obj.activeInHierarchy)
                    {
                        Vector3 P = M.Obj.transform.localPosition;
                        S.AppendLine("marker " + (MinimapManager.MarkerType)i + " " + M.CachedSprite.spriteName + " (" + N(P.x) + ", " + N(P.y) + ")");
                    }
                }
            }
            return;
        }
        UILabel L = T.GetComponent<UILabel>();
        if (L != null && L.enabled)
        {
            // Newlines become a literal \n, so each label stays on one output line.
            S.AppendLine(T.name + ": " + L.text.Replace("\n", "\\n"));
        }
        ButtonHandler B = T.GetComponent<ButtonHandler>();
        if (B != null)
        {
            LevelButtonData D = T.GetComponent<LevelButtonData>();
            S.AppendLine("button " + B.ButtonActionType + (D != null ? " level " + D.LevelID : ""));
        }
        Joystick_NGUI J = T.GetComponent<Joystick_NGUI>();
        if (J != null)
        {
            // The thumb is given as a fraction of Radius, the scale the stick command takes. The
            // return stops the Thumb child from being walked.
            S.AppendLine("joystick " + N(J.Thumb.localPosition.x / J.Radius) + " " + N(J.Thumb.localPosition.y / J.Radius));
            return;
        }
        // Children are visited depth first in sibling order, which is the order of the lines
        // printed.
        for (int i = 0; i < T.childCount; i++)
        {
            Walk(T.GetChild(i), S);
        }
    }

    static string Car(FlightHandler F)
    {
        Vector3 E = F.transform.eulerAngles;
        return V(F.transform.position) + " heading " + N(E.y) + " pitch " + N(F.GetPitchDegrees()) + " roll " + N(F.GetRollDegrees())
            + " speed " + N(F.SelfRigidbody.velocity.magnitude) + " flying " + YN(F.IsFlying)
            + " wings " + YN(F.WingHandler.IsWingsDeployed) + " jet " + YN(F.WingHandler.IsJetEngineEnabled);
    }

    static string V(Vector3 P)
    {
        return "(" + N(P.x) + ", " + N(P.y) + ", " + N(P.z) + ")";
    }

    static string N(float X)
    {
        // One decimal place in the invariant culture, so 12.345 prints as "12.3" on every machine.
        return X.ToString("0.0", CultureInfo.InvariantCulture);
    }

    static string YN(bool B)
    {
        return B ? "yes" : "no";
    }
}
