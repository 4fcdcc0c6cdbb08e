/*
 * Wraps a name-entry panel around an InputField and tracks whether it is closed or waiting for
 * input. StartMenu shows the panel in Wait, RestartInput returns to Wait without changing
 * visibility, and EndMenu hides it in Close. Start calls EndMenu, so the panel begins hidden.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI{
public class CreateMailMenu : EngineBehaviour
{
    private enum EState
    {
        Close,
        Wait,
        Inputed
    }
    

    public InputField InputField;
    public Text SendName;

    private EState currentState = EState.Close;

    public string GetInputName()
    {
        return InputField.text;
    }

    public bool IsInputed()
    {
        return currentState == EState.Inputed;
    }


    void Awake()
    {
        RegisterButtons(gameObject);
    }


    // Use this for initialization

    void Start()
    {
        EndMenu();
    }

    // Update is called once per frame

    void Update()
    {

    }

    public void StartMenu()
    {
        gameObject.SetActive(true);
        currentState = EState.Wait;
    }

    public void RestartInput()
    {
        currentState = EState.Wait;
    }

    public void EndMenu()
    {
        gameObject.SetActive(false);
        currentState = EState.Close;
    }
}
}
