/// <summary>
/// An EngineBehaviour subclass with no fields or methods of its own, so everything it does comes
/// from EngineBehaviour.
/// </summary>
public class IconText : EngineBehaviour
{

    //============================================================
    // Static & Const

	//============================================================
	// Serialize fields


	//============================================================
	// Variables


	//============================================================
    // EngineBehaviour


}
