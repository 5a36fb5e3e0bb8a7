/*
 * Checks a rename from old and new names, returning a StringValidationStatus.
 */
namespace Foundation
{
    public interface IStringValidation
    {
        StringValidationStatus Validate(string oldName, string updatedName); 
    }
}
