/*
 * Enumerations for sound cues, eye expression states, and the bit flags that ContactListner tests
 * against each BodyNode's reportContacts.
 */
using System.Xml.Serialization;


using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework.Media;


namespace NortaTec.BodyNodes
{
    public enum sounds
    {
        StarPickup=0,
        GravityMax,
        GravityMin,
        Exit,
        Touch
    }

	enum actualEyesState
	{
		eye_normal,
		eye_fear,
        eye_pain,
		eye_smile
	}

	// enum bitmasks to use in reportContacts property
	public enum bn_contact
	{
		BN_CONTACT_NONE = (0),
		BN_CONTACT_BEGIN = (1 << 0),
		BN_CONTACT_END = (1 << 1),
		BN_CONTACT_PRESOLVE = (1 << 2),
		BN_CONTACT_POSTSOLVE = (1 << 3),
		/// <summary>
		/// All four bits set, value 15; NONE (0) makes every mask test in ContactListner fail.
		/// </summary>
		BN_CONTACT_ALL = (BN_CONTACT_BEGIN | BN_CONTACT_END |
							  BN_CONTACT_PRESOLVE | BN_CONTACT_POSTSOLVE)
	}
}
