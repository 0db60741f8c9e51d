/*
 * Provides an IMGUI panel that reads a bot count, a server address and a spawn delay, then spawns
 * BotClient prefabs in endless batches. Run first polls a WWW request to the address and waits
 * until it finishes with non-empty text. Each batch then creates connectionCount bots, waits
 * delayTime seconds between them and pauses 5 seconds before the next batch. The index keeps
 * counting across batches, so no two bot names repeat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BotTest : MonoBehaviour
{
    int connectionCount;
    string serverIPName;
    string connectionCountString;
    string logString;
    string connectionLogString;
    string delayTimeString;
    float delayTime;
    public GameObject _botClient;

    void Start()
    {
        delayTime = 1;
        // These start as prompt texts rather than numbers, so pressing RUN before replacing them
        // fails to parse.
        connectionCountString = "접속자 수";
        serverIPName = "서버주소";
        delayTimeString = "접속 간격";

        // Must exist before any bot logs in, because BotClient's login reads DataManager.accessor.
        DataManager.CreateInstance();


    }

    IEnumerator Run()
    {
        WWW Wopen = new WWW(serverIPName);

        while (true)
        {
            if (Wopen.isDone)
            {
                // When the request completes with empty text, the loop sets the message again
                // every frame and never exits.
                if (Wopen.text == null || Wopen.text == string.Empty)
                {

                    connectionLogString = "IP주소 형식이 잘못됐거나 해당서버에 접속이 안되요.";
                    yield return null;
                }
                else
                {
                    break;
                }

            }
            else
            {
                yield return null;
            }
        }
        int index = 0;
        while (true)
        {
            // With a count of zero, no bots are made and each batch is only the 5-second wait.
            for (int i = 0; i < connectionCount; i++)
            {
                GameObject bot = Instantiate(_botClient) as GameObject;
                bot.GetComponent<BotClient>().Work(index, serverIPName);
                index++;
                yield return StartCoroutine(WaitConnectInterval());
            }
            logString = string.Empty;

            connectionLogString = "성공";

            yield return StartCoroutine(WaitBatchInterval());
        }
    }

    IEnumerator WaitConnectInterval()
    {
        yield return new WaitForSeconds(delayTime);
    }

    IEnumerator WaitBatchInterval()
    {
        yield return new WaitForSeconds(5);
    }

    void Update()
    {

    }

    void OnGUI()
    {
        connectionCountString = GUI.TextField(new Rect(5, 5, 300, 20), connectionCountString);
        serverIPName = GUI.TextField(new Rect(5, 30, 300, 20), serverIPName);
        delayTimeString = GUI.TextField(new Rect(5, 55, 300, 20), delayTimeString);
        GUI.Label(new Rect(25, 100, 300, 20), "숫자 입력 Log : " + logString);
        GUI.Label(new Rect(25, 130, 500, 20), "Log : " + connectionLogString);


        if (GUI.Button(new Rect(320, 5, 70, 40), "RUN"))
        {
            try
            {
                // The count is parsed and stored first, so if the delay fails to parse,
                // connectionCount has already changed but Run is not started.
                connectionCount = int.Parse(connectionCountString);
                delayTime = float.Parse(delayTimeString);

                // Each successful click starts another Run alongside any that are already running.
                StartCoroutine(Run());
            }
            catch
            {
                logString = "숫자만 넣어요.";
            }
        }
    }
}
