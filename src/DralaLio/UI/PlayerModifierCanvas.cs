/*
 * Queues floating messages above a player, such as modifier gain and loss icons, plain text, and
 * money gains, and shows them one batch at a time. Add pushes MessageStack entries, and
 * ShowMessage turns an entry into an instantiated icon tracked in currentMessage. DisplayMessages
 * runs endlessly from OnEnable and takes the next batch only once every tracked icon has been
 * destroyed. Money arriving while a money icon is up is added into that icon instead of being
 * queued. Update keeps the canvas facing the main camera.
 */
using System.Collections;
using System.Collections.Generic;
using DralaLio.Modifiers;
using TMPro;
using UnityEngine;

namespace DralaLio.UI{
    public class PlayerModifierCanvas : MonoBehaviour
    {
        public PlayerModifierIcon modifierIconPrefab;
        public List<MessageStack> stack;
        private Transform cameraTransform;
        public List<PlayerModifierIcon> currentMessage;
        /// <summary>
        /// Handle to the running DisplayMessages loop, so that a restart can stop the old loop
        /// first.
        /// </summary>
        private Coroutine displayMessageCoroutine;

        private SoundPlayer _soundPlayer;
        private MultiplayerModeData gameModeData;

        public SoundPlayer SoundPlayer
        {
            get
            {
                if (_soundPlayer == null)
                {
                    _soundPlayer = GetComponentInParent<SoundPlayer>();
                }
                return _soundPlayer;
            }
            set => _soundPlayer = value;
        }

        /// <summary>
        /// If no main camera exists at Awake, cameraTransform stays null and the canvas never turns
        /// toward a camera.
        /// </summary>
        private void Awake()
        {
            stack = new List<MessageStack>();
            if (Camera.main != null)
            {
                cameraTransform = Camera.main.transform;
            }
        }

        private void OnDisable()
        {
            displayMessageCoroutine = null;
        }

        private void OnEnable()
        {
            StartDisplayMessageCoroutine();
            // AddScore reads gameModeData, so it relies on OnEnable having run.
            gameModeData = SingletonMB<GameType>.Instance.gameModeData;
        }

        private void Update()
        {
            if (cameraTransform == null)
                return;
            transform.LookAt(cameraTransform);
        }

        public void Add(ModifierData data, bool gain)
        {
            // Modifiers without an icon are dropped and never shown.
            if (data.modifierIcon != null)
            {
                stack.Add(new MessageStack(data, gain));
            }
        }

        public void Add(string text, bool isMoney = false, float value = 0f)
        {
            var message = new MessageStack(text, isMoney, value);
            // Merging only happens when the first icon on screen is itself money. For example,
            // with "+5 PC" showing, adding 3 changes it to "+8 PC" and replays Gain, and nothing
            // is queued.
            if (isMoney && isDisplayingMessage())
                if(currentMessage[0].message.isMoney)
                {
                    //credits are incremented in real time
                    currentMessage[0].message.value += value;
                    currentMessage[0].text.text = "+" + currentMessage[0].message.value + " PC";
                    currentMessage[0].Gain();
                    return;
                }

            stack.Add(message);
        }


        public void ShowMessage(MessageStack message)
        {
            if (message.isModifier)
            {
                // Both branches create the prefab as a child of this canvas and track it in
                // currentMessage until it is destroyed.
                PlayerModifierIcon pmi = Instantiate(modifierIconPrefab, transform);
                pmi.Initialized(false, message, "");
                pmi.iconSprite.sprite = message.data.modifierIcon;
                if (message.gain)
                {
                    pmi.Gain();
                    if (message.data.hasSoundEffect)
                    {
                        SoundPlayer.PlaySound(message.data.triggerSound, true);
                    }
                }
                else
                {
                    pmi.Lose();
                }

                currentMessage.Add(pmi);
            }
            else
            {
                PlayerModifierIcon pmi = Instantiate(modifierIconPrefab, transform);
                pmi.Initialized(true, message, message.text);
                pmi.Gain();
                currentMessage.Add(pmi);
            }
        }
        

        public void StartDisplayMessageCoroutine()
        {
            if (displayMessageCoroutine != null)
            {
                StopCoroutine(displayMessageCoroutine);
            }

            displayMessageCoroutine = StartCoroutine(DisplayMessages());
        }

        public bool isDisplayingMessage()
        {
            // Destroyed Unity objects compare equal to null, so this prunes icons that have
            // finished and been destroyed before counting.
            currentMessage.RemoveAll((item => item == null));
            return currentMessage.Count > 0;
        }

        public IEnumerator DisplayMessages()
        {
            while (true)
            {
                if (!isDisplayingMessage() && stack.Count > 0)
                {
                    var toDelete = new List<MessageStack>();
                    // The first queued entry decides the kind of the whole batch.
                    var modifier = stack[0].isModifier;
                    var money = stack[0].isMoney;
                    for (int i = 0; i < stack.Count; i++)
                    {
                        //display two sames messages
                        if (stack[i].isModifier == modifier && i < 2 && !money)
                        {
                            ShowMessage(stack[i]);
                            toDelete.Add(stack[i]);
                            if (modifier) continue;
                            else break;
                        }
                        // A money batch scans the whole stack: every money entry is removed and
                        // its value added into stack[0], and non-money entries are left queued.
                        // For example, [5, text, 3] becomes one icon with value 8, and the text
                        // stays queued.
                        if (stack[i].isMoney == money && money)
                        {
                            //display last money change
                            toDelete.Add(stack[i]);
                            if (i != 0) //keep first one in area to display it again when others are finished.
                            {
                                stack[0].value += stack[i].value;
                            }
                        }
                        else if(!money){ //wait for other message to disappear
                            break;
                        }
                    }

                    if (money)
                    {
                        // The icon is built from stack[0], so its label is the first entry's text,
                        // while its value holds the total that later money adds build on.
                        ShowMessage(stack[0]);
                    }
                    
                    for (int i = 0; i < toDelete.Count; i++)
                    {
                        stack.Remove(toDelete[i]);
                    }
                }

                // The loop yields once per frame, so the queue is polled every frame.
                yield return null;
            }
        }

        public void AddScore(int score)
        {
            // Scores are only shown when the mode uses a goal or displays player score events;
            // they appear as text such as "+5".
            if (gameModeData.useGoal || gameModeData.displayPlayerScoreEvent)
            {
                this.Add("+"+score, isMoney: false);
            }
        }

        public void Add(EventDataType eventDataType)
        {
            // The enum member's name is shown as plain text.
            Add(eventDataType.ToString());
        }


    }

    /// <summary>
    /// One queued message: either a modifier with a gain or loss flag, or text that may be money.
    /// value is only set for money and stays 0 otherwise.
    /// </summary>
    public class MessageStack
    {
        public ModifierData data;
        public bool gain;
        public string text;
        public bool isModifier;
        public bool isMoney;
        public float value;

        public MessageStack(ModifierData data, bool gain)
        {
            this.data = data;
            this.gain = gain;
            this.isModifier = true;
            this.isMoney = false;
        }

        public MessageStack(string text, bool isMoney, float value)
        {
            this.text = text;
            this.isModifier = false;
            this.isMoney = isMoney;
            if (isMoney)
            {
                this.value = value;
            }
        }
    }
}
