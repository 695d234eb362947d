/*
 * Forwards physics contact events to the BodyNode stored in each fixture's body UserData, one
 * method per event phase. For each of the two fixtures independently, the node gets the callback
 * only if its reportContacts has that phase's bn_contact bit set; bodies whose UserData is null
 * are skipped.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;

namespace NortaTec.BodyNodes
{
    public class ContactListner
    {

		public ContactListner()
		{
		}
		public void PreSolve(Contact contact, ref Manifold oldManifold)
		{
			Fixture fixtureA = contact.FixtureA;
			Fixture fixtureB = contact.FixtureB;
			// A non-null UserData that is not a BodyNode makes this cast throw
			// InvalidCastException.
			BodyNodes.BodyNode userDataA = (BodyNodes.BodyNode)fixtureA.Body.UserData;
			BodyNodes.BodyNode userDataB = (BodyNodes.BodyNode)fixtureB.Body.UserData;
			if (userDataA != null)
			{
				// Bit test: a node with reportContacts 5 (BEGIN | PRESOLVE) gets PreSolve and
				// BeginContact but not EndContact or PostSolve; a value of 0 gets none.
				if ((userDataA.reportContacts & (int)BodyNodes.bn_contact.BN_CONTACT_PRESOLVE) == (int)BodyNodes.bn_contact.BN_CONTACT_PRESOLVE)
				{
                    userDataA.PreSolve(contact, ref oldManifold);
				}
			}
			if (userDataB != null)
			{
				if ((userDataB.reportContacts & (int)BodyNodes.bn_contact.BN_CONTACT_PRESOLVE) == (int)BodyNodes.bn_contact.BN_CONTACT_PRESOLVE)
				{
                    // Both nodes receive the same ref manifold, so anything node A's handler
                    // changes is what node B's handler sees.
                    userDataB.PreSolve(contact, ref oldManifold);
				}
			}
		}
		public bool BeginContact(Contact contact)
		{
			Fixture fixtureA = contact.FixtureA;
			Fixture fixtureB = contact.FixtureB;
			BodyNodes.BodyNode userDataA = (BodyNodes.BodyNode)fixtureA.Body.UserData;
			BodyNodes.BodyNode userDataB = (BodyNodes.BodyNode)fixtureB.Body.UserData;
			if (userDataA != null)
			{
				if ((userDataA.reportContacts & (int)BodyNodes.bn_contact.BN_CONTACT_BEGIN) == (int)BodyNodes.bn_contact.BN_CONTACT_BEGIN)
				{
					userDataA.BeginContact(contact);
				}
			}
			if (userDataB != null)
			{
				if ((userDataB.reportContacts & (int)BodyNodes.bn_contact.BN_CONTACT_BEGIN) == (int)BodyNodes.bn_contact.BN_CONTACT_BEGIN)
				{
					userDataB.BeginContact(contact);
				}
			}
			// Returns true for every contact, whatever the nodes' handlers do.
			return true;
		}

		public void EndContact(Contact contact)
		{
			Fixture fixtureA = contact.FixtureA;
			Fixture fixtureB = contact.FixtureB;
			BodyNodes.BodyNode userDataA = (BodyNodes.BodyNode)fixtureA.Body.UserData;
			BodyNodes.BodyNode userDataB = (BodyNodes.BodyNode)fixtureB.Body.UserData;
			if (userDataA != null)
			{
				if ((userDataA.reportContacts & (int)BodyNodes.bn_contact.BN_CONTACT_END) == (int)BodyNodes.bn_contact.BN_CONTACT_END)
				{
					userDataA.EndContact(contact);
				}
			}
			if (userDataB != null)
			{
				if ((userDataB.reportContacts & (int)BodyNodes.bn_contact.BN_CONTACT_END) == (int)BodyNodes.bn_contact.BN_CONTACT_END)
				{
					userDataB.EndContact(contact);
				}
			}
		}

		/// <summary>
		/// impulse is passed on unchanged to each node whose mask asks for post-solve reports.
		/// </summary>
		public void PostSolve(Contact contact, ContactConstraint impulse)
		{
			Fixture fixtureA = contact.FixtureA;
			Fixture fixtureB = contact.FixtureB;
			BodyNodes.BodyNode userDataA = (BodyNodes.BodyNode)fixtureA.Body.UserData;
			BodyNodes.BodyNode userDataB = (BodyNodes.BodyNode)fixtureB.Body.UserData;
			if (userDataA != null)
			{
				if ((userDataA.reportContacts & (int)BodyNodes.bn_contact.BN_CONTACT_POSTSOLVE) == (int)BodyNodes.bn_contact.BN_CONTACT_POSTSOLVE)
				{
					userDataA.PostSolve(contact, impulse);
				}
			}
			if (userDataB != null)
			{
				if ((userDataB.reportContacts & (int)BodyNodes.bn_contact.BN_CONTACT_POSTSOLVE) == (int)BodyNodes.bn_contact.BN_CONTACT_POSTSOLVE)
				{
					userDataB.PostSolve(contact, impulse);
				}
			}
		}
    }
}
