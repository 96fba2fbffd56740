/*
 * Lets the player rebind six movement and inventory keys from a menu. Clicking a binding button
 * calls ToggleButtons, which marks that button as selected and locks the other binding buttons and
 * the back button. Update then checks the keyboard every frame until a usable key arrives or
 * Escape cancels. A usable key is written to the matching field on GameControl.gc, the labels are
 * refreshed, the selection is cleared and GameControl.ApplyControls is called. Labels are read
 * from GameControl.gc, so they always show the bindings it currently holds.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UserControls : MonoBehaviour
{
    /// <summary>
    /// When set, Start fills each button's label with its current key.
    /// </summary>
    public bool mainMenu = false;
    public Transform forwardButton;
    public Transform backwardButton;
    public Transform leftButton;
    public Transform rightButton;
    public Transform inventoryButton;
    public Transform handBrakeButton;
    public Button backButton;

    /// <summary>
    /// Null while no binding is being changed; Update does nothing until a button is chosen.
    /// </summary>
    public Transform selectedButton;

    /// <summary>
    /// The last key seen held while a button is selected. It stays set across frames and is reset
    /// only when the selection is cleared.
    /// </summary>
    KeyCode buttonPressed = KeyCode.None;

    public void ToggleButtons(Transform button)
    {
        // A call with a button while nothing is selected starts rebinding. Any other call ends it,
        // including clicking the selected button again or passing null.
        if (selectedButton == null && button != null)
        {
            selectedButton = button;
            backButton.interactable = false;
            DisableAllBut(button);
            Debug.Log("Selected button");
        }
        else
        {
            EnableAllButtons();
            backButton.interactable = true;
            selectedButton = null;
            buttonPressed = KeyCode.None;
            Debug.Log("Deselected button");
        }
    }

    /// <summary>
    /// Buttons are matched by object name, so the six buttons need distinct names or more than one
    /// would stay enabled.
    /// </summary>
    void DisableAllBut(Transform button)
    {
        if (button.name != forwardButton.name)
        {
            forwardButton.GetComponent<Button>().interactable = false;
        }
        
        if (button.name != backwardButton.name)
        {
            backwardButton.GetComponent<Button>().interactable = false;
        }
        
        if(button.name != leftButton.name)
        {
            leftButton.GetComponent<Button>().interactable = false;
        }
        
        if(button.name != rightButton.name)
        {
            rightButton.GetComponent<Button>().interactable = false;
        }
        
        if (button.name != inventoryButton.name)
        {
            inventoryButton.GetComponent<Button>().interactable = false;
        }
        
        if (button.name != handBrakeButton.name)
        {
            handBrakeButton.GetComponent<Button>().interactable = false;
        }
    }
    
    void EnableAllButtons()
    {
        forwardButton.GetComponent<Button>().interactable = true;
        backwardButton.GetComponent<Button>().interactable = true;
         leftButton.GetComponent<Button>().interactable = true;
         rightButton.GetComponent<Button>().interactable = true;
         inventoryButton.GetComponent<Button>().interactable = true;
         handBrakeButton.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Each button needs a child named "Button Name" that holds a TextMeshProUGUI label.
    /// </summary>
    void UpdateButtonText()
    {
        forwardButton.Find("Button Name").GetComponent<TextMeshProUGUI>().text = GameControl.gc.forward.ToString();
        backwardButton.Find("Button Name").GetComponent<TextMeshProUGUI>().text = GameControl.gc.backward.ToString();
        leftButton.Find("Button Name").GetComponent<TextMeshProUGUI>().text = GameControl.gc.left.ToString();
        rightButton.Find("Button Name").GetComponent<TextMeshProUGUI>().text = GameControl.gc.right.ToString();
        inventoryButton.Find("Button Name").GetComponent<TextMeshProUGUI>().text = GameControl.gc.inventory.ToString();
        handBrakeButton.Find("Button Name").GetComponent<TextMeshProUGUI>().text = GameControl.gc.handBrake.ToString();
    }

    void Start()
    {
        if (mainMenu)
        {
            UpdateButtonText();
        }
    }

    void Update()
    {
        if (selectedButton != null)
        {
            // Scans every KeyCode in enum order and keeps the first one held, so when several keys
            // are down, the one earliest in the enum wins.
            foreach (KeyCode key in System.Enum.GetValues(typeof(KeyCode)))
            {
                if (Input.GetKey(key))
                {
                    buttonPressed = key;
                    break;
                }
            }

            // Escape cancels: ToggleButtons sees a selected button and clears everything,
            // including buttonPressed.
            if (buttonPressed == KeyCode.Escape)
            {
                ToggleButtons(selectedButton);
                return;
            }
            
            // A key is accepted only if it is not already bound to any of the six actions and is
            // not Escape or one of the listed mouse buttons. A rejected key leaves the selection
            // open so another key can be tried.
            if (buttonPressed != KeyCode.None && 
                buttonPressed != GameControl.gc.forward && 
                buttonPressed != GameControl.gc.backward && 
                buttonPressed != GameControl.gc.left && 
                buttonPressed != GameControl.gc.right && 
                buttonPressed != GameControl.gc.inventory && 
                buttonPressed != GameControl.gc.handBrake &&
                buttonPressed != KeyCode.Escape &&
                buttonPressed != KeyCode.Mouse0 &&
                buttonPressed != KeyCode.Mouse1 &&
                buttonPressed != KeyCode.Mouse3 &&
                buttonPressed != KeyCode.Mouse4 &&
                buttonPressed != KeyCode.Mouse5 &&
                buttonPressed != KeyCode.Mouse6)
            {
                // The selected button's object name decides which binding changes. A name outside
                // these six only logs an error, but the selection still ends below.
                if (selectedButton.name == "Forward")
                {
                    GameControl.gc.forward = buttonPressed;
                } 

                else if (selectedButton.name == "Backward")
                {
                    GameControl.gc.backward = buttonPressed;
                } 

                else if (selectedButton.name == "Left")
                {
                    GameControl.gc.left = buttonPressed;
                } 

                else if (selectedButton.name == "Right")
                {
                    GameControl.gc.right = buttonPressed;
                } 

                else if (selectedButton.name == "Inventory")
                {
                    GameControl.gc.inventory = buttonPressed;
                } 

                else if (selectedButton.name == "Hand Brake")
                {
                    GameControl.gc.handBrake = buttonPressed;
                }

                else
                {
                    Debug.LogError("Failed to find button to assign " + buttonPressed + " to.");
                }
                
                UpdateButtonText();
                // Passing null forces the deselect branch of ToggleButtons.
                ToggleButtons(null);
                GameControl.ApplyControls();
                Debug.Log("Updated button to " + buttonPressed);
            }
        }
    }
}
