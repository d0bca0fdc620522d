/*
 * Shows lobby chat messages in a list. Each line is taken from a pool and kept in chats, so a
 * disconnect can return all of them. Private and public messages use different formatting, and
 * SendChat posts the input field text to the lobby.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_LobbyChat : UI_Panel
{
    [SerializeField] private GameObject chatPrefab;
    [SerializeField] private Transform list;
    [SerializeField] private InputField input;

    private List<GameObject> chats = new List<GameObject>();

    private void Start()
    {
        LobbyChatController.instance.onDisconnectedChat += ClearChat;
        LobbyChatController.instance.onConnectedChat += LobbyChatController_instance_onConnectedChat;
        LobbyChatController.instance.onChatReceived += LobbyChatController_instance_onChatReceived;
    }

    private void LobbyChatController_instance_onChatReceived(string from, string chat, bool priv)
    {
        GameObject gO = FastPoolManager.GetPool(chatPrefab, true).FastInstantiate();
        if (priv)
        {
            gO.GetComponent<UI_ChatText>().Chat(Helpers.PrivateChat(from, chat), priv, list, false);
        }
        else
        {
            // Entered-lobby and left-lobby notices are flagged, and the flag goes both to the
            // formatter and to the chat line.
            bool ignore = chat == Translations.kEnteredLobby || chat == Translations.kExitLobby;
            gO.GetComponent<UI_ChatText>().Chat(Helpers.PublicChat(from, chat, ignore), priv, list, ignore);
        }
        chats.Add(gO);
    }

    private void LobbyChatController_instance_onConnectedChat()
    {

    }

    private void ClearChat()
    {
        for (int i = 0; i < chats.Count; i++)
        {
            FastPoolManager.GetPool(chatPrefab, true).FastDestroy(chats[i]);
        }
        // Cleared after the loop, so every pooled line is returned before the list empties.
        chats.Clear();
    }

    #region Public Methods
    public void SendChat()
    {
        // Empty input sends nothing and leaves the field alone. After a send the field is emptied.
        if (input.text != null && input.text != string.Empty)
        {
            LobbyChatController.instance.SendChat(input.text, "lobby");
            input.text = string.Empty;
        }
    }
    #endregion
}
