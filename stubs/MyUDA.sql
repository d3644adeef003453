CREATE ASSEMBLY [MathLib] FROM 0x4D5A WITH PERMISSION_SET = SAFE
GO
CREATE FUNCTION [dbo].[Add](@a int, @b int) RETURNS int AS EXTERNAL NAME [MathLib].[MathLib.Functions].[Add]
GO
CREATE FUNCTION [dbo].[Twice](@a int) RETURNS int AS BEGIN RETURN [dbo].[Add](@a, @a) END
GO
CREATE FUNCTION [dbo].[Square](@a int) RETURNS int AS EXTERNAL NAME [MathLib].[MathLib.Functions].[Square]
GO
