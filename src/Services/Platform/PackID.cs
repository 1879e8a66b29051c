/*
 * Numbers the content packs. The group values AllEPs 30 and AllCPs 31 sit apart from the single
 * packs numbered 1 to 18.
 */
namespace Game.Services.Platform
{
    public enum PackID
    {
        None = 0, Base = 0,
        EPApartments = 1, EPHotels = 2, EPOffices = 3,
        Demo = 9, 
        CPFurniture = 10, CPDecos = 11, CPPlazas = 12, CPLobbies = 13, CPFountains = 14, CPAsia = 15, CPFall = 16, CPXmas = 17, CPSummer = 18,
        AllEPs = 30,
        AllCPs = 31
    }
}
