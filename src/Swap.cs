// Обмен двух соседних животных
public class Swap {

    public Animal firstAnimal, secondAnimal;

    // Обмен A и B равен обмену B и A
    public override bool Equals(object obj)
    {
        Swap other = obj as Swap;
        return other != null &&
               ((firstAnimal == other.firstAnimal && secondAnimal == other.secondAnimal) ||
                (firstAnimal == other.secondAnimal && secondAnimal == other.firstAnimal));
    }

    public override int GetHashCode()
    {
        return firstAnimal.GetHashCode() ^ secondAnimal.GetHashCode();
    }
}
