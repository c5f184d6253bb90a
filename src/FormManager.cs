/*
 * Central holder of the UI form components. Other code reaches each form through the static me
 * accessor.
 */
using UnityEngine;

public class FormManager : MonoBehaviour
{
	static FormManager 	_me = null;

	/// <summary>
	/// Found lazily on first access with FindObjectOfType, then cached. It is null if no
	/// FormManager exists in the scene.
	/// </summary>
	public static FormManager me
	{
		get
		{
			if ( _me == null )
				_me = GameObject.FindObjectOfType<FormManager>();

			return _me;
		}
	}

	/// <summary>
	/// Public fields of a MonoBehaviour are serialized, so these references are expected to be set
	/// in the Inspector.
	/// </summary>
	public FormAdministration 		formAdministration;
	public FormMainGameStatus		formMainGameStatus;
	public FormHQ 					formHQ;
	public FormService 				formService;
	public FormGasStation			formGasStation;
	public FormPersonnelProperties 	formPersonnelProperties;
	public FormVehicleProperties	formVehicleProperties;
	public FormFlightList			formFlightList;
	public FormGate					formGate;
	public FormList					formList;
	public FormFlightsSetup			formFlightsSetup;
	public FormListSelect			formListSelect;
	public FormUserFlightList 		formTaskFlightList;
	public FormQuery 				formQuery;
	public FormTutorial 			formTutorial;
	public FormWarning 				formWarning;
	public FormTutorialTooltip 		formTutorialHint;
}
