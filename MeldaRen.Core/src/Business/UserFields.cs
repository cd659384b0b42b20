/*
 * Loads every user field from the data layer when constructed and wraps each record as a
 * UserField, so the list is filled before the constructor returns.
 */
using System.Collections.Generic;

using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Business
{
    public class UserFields : List<UserField>, IUserFields
    {
        public UserFields()
            : base()
        {
            MeldaRen.Core.Data.UserFields _UserField = new MeldaRen.Core.Data.UserFields();
            List<UserFieldDetails> _UserFields = _UserField.GetAllUserFields();
            foreach (UserFieldDetails details in _UserFields)
            {
                Add(new UserField(details));
            }

        }


    }
}
